using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Foundation.HelperTelvarel;

/// <summary>
/// 枚举值和描述处理
/// </summary>
public static class EnumHelper
{
    /// <summary>
    /// 字典缓存
    /// </summary>
    public static readonly ConcurrentDictionary<Type, Dictionary<int, string>> DescriptionKVDict = [];

    /// <summary>
    /// 字典缓存（空描述不用名称替换）
    /// </summary>
    private static readonly ConcurrentDictionary<Type, Dictionary<int, string>> DescriptionKVDictWithoutFallback = [];

    #region 获取值对描述
    /// <summary>
    /// 根据一个enum类型获取该类型中每个值对应的说明文字
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="fallbackToName">是否用名称替换空的描述</param>
    /// <returns>字典，key=enum value，val=description</returns>
    public static Dictionary<int, string> GetDescriptionDictionary<TValue>(bool fallbackToName = true) where TValue : Enum
    {
        // Returns the cached dictionary itself, so a caller that changes it changes the result of
        // every later lookup.
        return GetOrInitDescriptionKV<TValue>(fallbackToName);
    }
    /// <summary>
    /// 根据枚举值读取描述
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="value">枚举值</param>
    /// <param name="fallbackToName">是否用名称替换空的描述</param>
    /// <returns>描述文字</returns>
    public static string? GetDescription<TValue>(TValue value, bool fallbackToName = true) where TValue : Enum
    {
        // For int-backed enums GetHashCode equals the numeric value, which the int overload looks
        // up.
        return GetDescription<TValue>(value.GetHashCode(), fallbackToName);
    }
    /// <summary>
    /// 根据枚举值读取描述
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="value">枚举值</param>
    /// <param name="fallbackToName">是否用名称替换空的描述</param>
    /// <returns>描述文字</returns>
    public static string? GetDescription<TValue>(int? value, bool fallbackToName = true) where TValue : Enum
    {
        // A null value gives null, with no cache access.
        if (value == null)
            return null;
        return GetDescription<TValue>(value.Value, fallbackToName);
    }
    /// <summary>
    /// 根据枚举的字符串和值读取描述
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="value">枚举值</param>
    /// <param name="fallbackToName">是否用名称替换空的描述</param>
    /// <returns>描述文字</returns>
    public static string? GetDescription<TValue>(int value, bool fallbackToName = true) where TValue : Enum
    {
        // Null for an undefined value, and also when the description is blank and fallbackToName
        // is false.
        if (!GetOrInitDescriptionKV<TValue>(fallbackToName).TryGetValue(value, out var desc))
            return null;
        return desc;
    }
    /// <summary>
    /// 字典缓存
    /// ConcurrentDictionary线程安全，性能稍差
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="fallbackToName">是否用名称替换空的描述</param>
    /// <returns></returns>
    private static Dictionary<int, string> GetOrInitDescriptionKV<TValue>(bool fallbackToName) where TValue : Enum
    {
        // One cache per fallbackToName value, each keyed by type. The factory may run twice under
        // concurrency, and one result wins. If Add throws on duplicate values, nothing is cached
        // and every call throws again.
        return (fallbackToName ? DescriptionKVDict : DescriptionKVDictWithoutFallback).GetOrAdd(typeof(TValue), type =>
        {
            var kvs = new Dictionary<int, string>();
            var fieldInfos = type.GetFields().Where(x => x.FieldType.IsEnum).ToArray();//这里还是GetFields方法反射性能最好
            foreach (var fieldInfo in fieldInfos)
            {
                var des = fieldInfo.GetCustomAttribute<DescriptionAttribute>(false)?.Description;
                kvs.Add((int)Enum.Parse(type, fieldInfo.Name), string.IsNullOrWhiteSpace(des) ? (fallbackToName ? fieldInfo.Name : null) : des);
            }
            return kvs;
        });
    }
    #endregion
}
