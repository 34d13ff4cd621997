using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// Helper class for working with enums in C#.
    /// </summary>
    public static class EnumHelper
    {
        // Cache for storing enum descriptions
        private static readonly ConcurrentDictionary<Enum, string> _descriptionCache = new ConcurrentDictionary<Enum, string>();

        // Cache for storing dictionaries of enum values and their descriptions
        private static readonly ConcurrentDictionary<Type, Dictionary<string, string>> _enumCache = new ConcurrentDictionary<Type, Dictionary<string, string>>();

        // Cache for storing dictionaries of enum integer values and their descriptions
        private static readonly ConcurrentDictionary<Type, Dictionary<int, string>> _intEnumCache = new ConcurrentDictionary<Type, Dictionary<int, string>>();

        // Cache for storing elegant dictionaries with enum values as keys
        private static readonly ConcurrentDictionary<Type, Dictionary<string, object>> _elegantEnumCache = new ConcurrentDictionary<Type, Dictionary<string, object>>();

        /// <summary>
        /// Get description string values
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string GetDescription(Enum source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // The cache key is the enum value itself, so each distinct value (including undefined
            // numeric values) is resolved once and kept.
            return _descriptionCache.GetOrAdd(source, enumValue =>
            {
                // Combined flags or undefined values have no matching field and fall back to
                // ToString().
                var fi = enumValue.GetType().GetField(enumValue.ToString());
                return fi?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? enumValue.ToString();
            });
        }

        /// <summary>
        /// Get the description string value, to pass in the two parameters, one is the type,
        /// and the other is the key of the SubItemsLevel
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(Type enumType, string value)
        {
            var enumValue = GetEnum(enumType, value);
            return GetDescription(enumValue);
        }

        /// <summary>
        /// Get enumeration value, to pass in the two parameters, one is the type,
        /// and the other is the key of subitemslevel
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Enum GetEnum(Type enumType, string value)
        {
            // Enum.Parse throws for unknown names and is case-sensitive; numeric strings are also
            // accepted.
            return (Enum)Enum.Parse(enumType, value);
        }

        /// <summary>
        /// Convert to Dictionary<code>Dictionary<string, string></code>, external traversal key and
        /// value. Getdescription ()
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> ToDictionary<T>() where T : Enum
        {
            var enumType = typeof(T);
            return _enumCache.GetOrAdd(enumType, type =>
            {
                var dictionary = new Dictionary<string, string>();
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // Retrieve the description attribute or fallback to the name
                    var description = field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
                    // Keys are field names, which are unique, so Add cannot collide.
                    dictionary.Add(field.Name, description);
                }
                return dictionary;
            });
        }

        /// <summary>
        /// Convert to Dictionary<code>Dictionary<int, string></code>, external traversal key and
        /// value. Getdescription ()
        /// </summary>
        /// <returns></returns>
        public static Dictionary<int, string> ToIntDictionary<T>() where T : Enum
        {
            var enumType = typeof(T);
            return _intEnumCache.GetOrAdd(enumType, type =>
            {
                var dictionary = new Dictionary<int, string>();
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    // The cast to int only succeeds for int-backed enums; other underlying types
                    // throw. Aliased members sharing a value make Add throw.
                    var value = (int)field.GetValue(null);
                    var description = field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
                    dictionary.Add(value, description);
                }
                return dictionary;
            });
        }

        /// <summary>
        /// Convert to Dictionary<code>Dictionary<string, enum Item></code>, External traversal
        /// key and value. Getdescription ()
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, T> ToElegantDictionary<T>() where T : Enum
        {
            var enumType = typeof(T);
            // The cache holds boxed values; a new typed copy is built on every call, so callers
            // may modify the result without affecting the cache.
            return _elegantEnumCache.GetOrAdd(enumType, type =>
            {
                var dictionary = new Dictionary<string, object>();
                foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    var key = field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? field.Name;
                    var value = field.GetValue(null);
                    // Keys are descriptions, so two members with the same description make Add
                    // throw.
                    dictionary.Add(key, value);
                }
                return dictionary;
            })
            .ToDictionary(kvp => kvp.Key, kvp => (T)kvp.Value);
        }
    }
}
