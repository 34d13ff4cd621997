using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Foundation.HelperTelvarel;

public static class CommonHelper
{
	/// <summary>
	/// Returns the Description text for the member with this value, the member name when it has
	/// none, or null when no member has the value.
	/// </summary>
	public static string GetEnumDescriptionName<T>(int value)
	{
		Type typeFromHandle = typeof(T);
		string text = typeFromHandle.GetEnumName(value);
		if (text != null)
		{
			MemberInfo[] member = typeFromHandle.GetMember(text);
			foreach (MemberInfo element in member)
			{
				Attribute[] customAttributes = Attribute.GetCustomAttributes(element);
				foreach (Attribute attribute in customAttributes)
				{
					// Matches the exact type only, so an attribute derived from
					// DescriptionAttribute is ignored.
					if (attribute.GetType() == typeof(DescriptionAttribute))
					{
						return ((DescriptionAttribute)attribute).Description;
					}
				}
			}
		}
		return text;
	}

	public static string[] GetNamesArr<T>()
	{
		return Enum.GetNames(typeof(T));
	}

	/// <summary>
	/// Maps each member's integer value to its description, falling back to the name when the
	/// description is blank.
	/// </summary>
	public static Dictionary<int, string> GetDescDict<TEnum>() where TEnum : Enum
	{
		Type typeFromHandle = typeof(TEnum);
		Dictionary<int, string> dictionary = new Dictionary<int, string>();
		FieldInfo[] array = typeFromHandle.GetFields().Where((FieldInfo x) => x.FieldType.IsEnum).ToArray();
		foreach (FieldInfo memberInfo in array)
		{
			DescriptionAttribute customAttribute = memberInfo.GetCustomAttribute<DescriptionAttribute>();
			string value = (string.IsNullOrWhiteSpace(customAttribute?.Description) ? memberInfo.Name : customAttribute.Description);
			// Two members sharing one value make Add throw on the duplicate key.
			dictionary.Add((int)Enum.Parse(typeFromHandle, memberInfo.Name), value);
		}
		return dictionary;
	}
}
