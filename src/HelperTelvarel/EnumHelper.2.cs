using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Foundation.HelperTelvarel;

/// <summary>
/// Caches description maps per enum type for the life of the process.
/// </summary>
public static class EnumHelper
{
	public static readonly ConcurrentDictionary<Type, Dictionary<int, string>> DescriptionKVDict = new ConcurrentDictionary<Type, Dictionary<int, string>>();

	public static Dictionary<int, string> GetDescriptionDictionary<TValue>(bool fallbackToName = true) where TValue : Enum
	{
		return GetOrInitDescriptionKV<TValue>(fallbackToName);
	}

	/// <summary>
	/// GetHashCode on an enum boxes it and yields its underlying value, which works for int-sized
	/// enums.
	/// </summary>
	public static string GetDescription<TValue>(TValue value, bool fallbackToName = true) where TValue : Enum
	{
		return GetDescription<TValue>(value.GetHashCode(), fallbackToName);
	}

	public static string GetDescription<TValue>(int? value, bool fallbackToName = true) where TValue : Enum
	{
		if (!value.HasValue)
		{
			return null;
		}
		return GetDescription<TValue>(value.Value, fallbackToName);
	}

	/// <summary>
	/// Returns null both for an unknown value and for a member with no description when
	/// fallbackToName is false.
	/// </summary>
	public static string GetDescription<TValue>(int value, bool fallbackToName = true) where TValue : Enum
	{
		if (!GetOrInitDescriptionKV<TValue>(fallbackToName).TryGetValue(value, out var value2))
		{
			return null;
		}
		return value2;
	}

	/// <summary>
	/// The cache key is the type alone, so the first call's fallbackToName decides the cached map
	/// for every later call.
	/// </summary>
	private static Dictionary<int, string> GetOrInitDescriptionKV<TValue>(bool fallbackToName) where TValue : Enum
	{
		return DescriptionKVDict.GetOrAdd(typeof(TValue), delegate(Type type)
		{
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			FieldInfo[] array = type.GetFields().Where((FieldInfo x) => x.FieldType.IsEnum).ToArray();
			foreach (FieldInfo memberInfo in array)
			{
				DescriptionAttribute customAttribute = memberInfo.GetCustomAttribute<DescriptionAttribute>();
				string value = ((!string.IsNullOrWhiteSpace(customAttribute?.Description)) ? customAttribute.Description : (fallbackToName ? memberInfo.Name : null));
				// Members that share a value make Add throw, and that failure recurs on each call
				// because nothing is cached.
				dictionary.Add((int)Enum.Parse(type, memberInfo.Name), value);
			}
			return dictionary;
		});
	}
}
