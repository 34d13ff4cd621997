/*
 * Static reflection helpers that turn enum values into their Description attribute text, falling
 * back to the member name. GetEnumDescriptionName resolves one int, GetNamesArr returns the raw
 * names, and GetDescDict rebuilds a full int-to-text dictionary on every call with no caching.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Foundation.HelperTelvarel;

public static class CommonHelper
{
    #region 成对匹配处理（int值只与枚举Description匹配）
    /// <summary>
    /// 获取枚举值所对应的Description（描述方式）
    /// </summary>
    /// <typeparam name="T">枚举类型</typeparam>
    /// <param name="value">值</param>
    /// <returns></returns>
    public static string? GetEnumDescriptionName<T>(int value)
    {
        var enumInfo = typeof(T);
        // GetEnumName returns null when no member has this value, and throws when T is not an enum
        // type.
        string? enumValue = enumInfo.GetEnumName(value);
        if (enumValue == null)
            return enumValue;
        var memberInfo = enumInfo.GetMember(enumValue);

        foreach (var info in memberInfo)
        {
            var objs = Attribute.GetCustomAttributes(info);
            foreach (var obj in objs)
            {
                // Exact type match, so a subclass of DescriptionAttribute is skipped; the first
                // match wins, and empty text is returned as is because ?? only replaces null.
                if (obj.GetType() == typeof(System.ComponentModel.DescriptionAttribute))
                    return ((System.ComponentModel.DescriptionAttribute)obj).Description ?? enumValue;
            }
        }

        return enumValue;
    }
    /// <summary>
    /// 获取枚举类型的所有名称（String[]）
    /// </summary>
    /// <typeparam name="T">枚举类型</typeparam>
    /// <returns></returns>
    public static string[] GetNamesArr<T>()
    {
        return Enum.GetNames(typeof(T));
    }
    public static Dictionary<int, string> GetDescDict<TEnum>() where TEnum : Enum
    {
        var enumType = typeof(TEnum);
        var enumDict = new Dictionary<int, string>();
        // The IsEnum filter drops the instance field value__, whose type is the underlying
        // integer, leaving only the members.
        foreach (var field in enumType.GetFields().Where(x => x.FieldType.IsEnum).ToArray())
        {
            var customDesc = field.GetCustomAttribute<DescriptionAttribute>(false);
            // Unlike GetEnumDescriptionName, a blank or whitespace description falls back to the
            // member name here.
            var desc = string.IsNullOrWhiteSpace(customDesc?.Description) ? field.Name : customDesc.Description;
            // Add throws when two members share a value, e.g. A = 1 and B = 1; the unboxing cast
            // to int fails for enums whose underlying type is not int.
            enumDict.Add((int)Enum.Parse(enumType, field.Name), desc);
        }
        return enumDict;
    }
    #endregion
}
