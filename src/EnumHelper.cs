/*
 * Turns enum members into display text and lookup dictionaries through reflection, preferring each
 * member's DescriptionAttribute text and falling back to the member name. Every result is memoised
 * in a static ConcurrentDictionary: single descriptions per value, dictionaries per enum type.
 * Reflection therefore runs about once per key for the process lifetime. Concurrent callers may
 * race to build the same entry, and one copy is kept. The string-based overload parses the name
 * first and then reuses the per-value cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

using Oblalix.Web.Foundation;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 枚举帮助类
    /// <remarks>
    /// 使用示例：
    /// 1、DescriptionAttribute属性
    /// String title = EnumHelper.GetDescription(typeof(EnumType), typeValue);
    /// DropDownList1.DataSource = EnumHelper.ToDictionary<EnumType>();
    /// DropDownList1.DataValueField = "Key";
    /// DropDownList1.DataTextField = "Value";
    /// DropDownList1.DataBind();
    /// 2、Int32型数据
    /// DropDownList1.DataSource = EnumHelper.ToIntDictionary<EnumType>(); ;
    /// DropDownList1.DataValueField = "Key";
    /// DropDownList1.DataTextField = "Value";
    /// DropDownList1.DataBind();
    /// 3、Int32+DescriptionAttribute型数据
    /// DropDownList1.DataSource = EnumHelper.ToElegantDictionary<EnumType>();
    /// DropDownList1.DataValueField = "Value";
    /// DropDownList1.DataTextField = "Key";
    /// DropDownList1.DataBind();
    /// </remarks>
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Keyed by the boxed enum value, so equal values of the same enum type share one entry,
        /// while equal numbers from different enum types do not.
        /// </summary>
        private static readonly ConcurrentDictionary<Enum, string> _descriptionCache = new();
        private static readonly ConcurrentDictionary<Type, Dictionary<string, string>> _enumCache = new();
        private static readonly ConcurrentDictionary<Type, Dictionary<int, string>> _intEnumCache = new();
        private static readonly ConcurrentDictionary<Type, Dictionary<string, object>> _elegantEnumCache = new();

        /// <summary>
        /// 获取枚举值的Description属性值
        /// </summary>
        public static string GetDescription(Enum source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            
            return _descriptionCache.GetOrAdd(source, enumValue =>
            {
                // A value with no matching field makes GetField return null, and the ToString text
                // is cached instead. Examples are a combined flags value whose ToString is "A, B",
                // or an undefined number.
                FieldInfo fieldInfo = enumValue.GetType().GetField(enumValue.ToString());
                if (fieldInfo != null)
                {
                    // 如果指定的成员具有 attributeType 类型或派生自 attributeType 的属性
                    DescriptionAttribute att = fieldInfo.GetCustomAttribute<DescriptionAttribute>();
                    return att?.Description ?? enumValue.ToString();
                }
                else
                {
                    return enumValue.ToString();
                }
            });
        }

        /// <summary>
        /// 获取Description属性值
        /// </summary>
        public static string GetDescription(Type enumType, string value)
        {
            return EnumHelper.GetDescription(EnumHelper.GetEnum(enumType, value));

        }

        /// <summary>
        /// Enum实例对象
        /// </summary>
        public static Enum GetEnum(Type enumType, string value)
        {
            // Enum.Parse throws for a name the type does not define. It also accepts a numeric
            // string, so "2" yields the value 2 even when no member has that value.
            return (Enum)Enum.Parse(enumType, value);
        }

        #region ToDictionary

        /// <summary>
        /// 转换为Dictionary对象
        /// </summary>
        public static Dictionary<string, string> ToDictionary<T>() where T : System.Enum
        {
            Type type = typeof(T);

            // The dictionary instance is stored in the cache and handed back on every call, so all
            // callers share it and must not modify it.
            return _enumCache.GetOrAdd(type, (Type type) =>
            {
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // The public static fields of an enum type are exactly its named members.
                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo field in fields)
                {
                    DescriptionAttribute att = field.GetCustomAttribute<DescriptionAttribute>();
                    string value = att?.Description;
                    dictionary.Add(field.Name, value ?? field.Name);
                }
                return dictionary;
            });
        }

        /// <summary>
        /// 转换为Dictionary对象，根据Int32值
        /// </summary>
        public static Dictionary<int, string> ToIntDictionary<T>() where T : System.Enum
        {
            Type type = typeof(T);

            return _intEnumCache.GetOrAdd(type, (Type type) =>
            {
                Dictionary<int, string> dictionary = new Dictionary<int, string>();
                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
                foreach (FieldInfo field in fields)
                {
                    // Unboxing to int only succeeds when the enum's underlying type is int; an
                    // enum backed by byte or long throws InvalidCastException here. Two members
                    // sharing one value make Add throw ArgumentException.
                    int key = (int)field.GetValue(null);
                    DescriptionAttribute att = field.GetCustomAttribute<DescriptionAttribute>();
                    var value = att?.Description;
                    dictionary.Add(key, value ?? field.Name);
                }
                return dictionary;
            });
        }

        /// <summary>
        /// 转换为Dictionary对象，根据Int32和描述
        /// </summary>
        public static Dictionary<string, T> ToElegantDictionary<T>() where T : System.Enum
        {
            Type enumType = typeof(T);

            // The cache holds object-valued dictionaries because the static field cannot be
            // generic in T. Each call then copies the cached entries into a new Dictionary<string,
            // T>, so, unlike the other two methods, the caller gets its own instance.
            return _elegantEnumCache.GetOrAdd(enumType, (Type type) =>
            {
                // 新建一个字典
                Dictionary<string, object> elegantDictionary = new Dictionary<string, object>();

                // 获取枚举类型的所有静态字段（枚举值）
                FieldInfo[] fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);

                foreach (FieldInfo field in fields)
                {
                    // 获取枚举项的描述属性，如果不存在描述属性，则使用枚举项名称作为键
                    DescriptionAttribute descriptionAttribute = field.GetCustomAttribute<DescriptionAttribute>();
                    // Keys are descriptions, so Add throws ArgumentException when two members
                    // share a description text. It also throws when one member's description
                    // equals another member's undescribed name.
                    string key = descriptionAttribute?.Description ?? field.Name;

                    // 获取枚举项的值
                    object value = field.GetValue(null);

                    // 将枚举值和对应的描述添加到字典中
                    elegantDictionary.Add(key, value);
                }

                // 返回键为描述、值为枚举值的字典
                return elegantDictionary;
            })
            // 遍历字典，将每个键值对转换为新的字典项
            .ToDictionary(kvp => kvp.Key, kvp => (T)kvp.Value);
        }

        #endregion
    }
}
