using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 纯C#对象映射工具：
    /// - CopyPropertiesTo：将 source 同名属性复制到已存在的 destination（可传需要忽略的属性名集合）。
    /// - ToMapped：返回一个新的目标类型实例（同名属性拷贝、可忽略指定属性、只读属性自动跳过）。
    /// </summary>
    public static class MappingExtensions
    {
        /// <summary>
        /// Copies into an existing object. Names match case-insensitively, so "Id" on the source
        /// fills "ID" on the destination.
        /// </summary>
        public static void CopyPropertiesTo<TSource, TDestination>(
    this TSource source,
    TDestination destination,
    IEnumerable<string> ignoreProperties = null)
    where TDestination : class
        {
            // A null on either side is a no-op, not an exception.
            if (source == null || destination == null)
                return;

            // Ignore names are also case-insensitive, and a null list means nothing is ignored.
            var ignored = new HashSet<string>(
                ignoreProperties ?? Enumerable.Empty<string>(),
                StringComparer.OrdinalIgnoreCase
            );

            var sourceProps = typeof(TSource)
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead);

            // ToDictionary throws if the destination has two writable properties whose names
            // differ only by case.
            var destProps = typeof(TDestination)
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite)
                .ToDictionary(p => p.Name, p => p, StringComparer.OrdinalIgnoreCase);

            foreach (var sp in sourceProps)
            {
                if (ignored.Contains(sp.Name))
                    continue;

                // Read-only destination properties are skipped because they never enter this
                // dictionary.
                if (!destProps.TryGetValue(sp.Name, out var dp))
                    continue; // 目标没有同名可写属性

                var sType = sp.PropertyType;
                var dType = dp.PropertyType;
                var val = sp.GetValue(source);

                // 直接赋值的情况
                if (dType.IsAssignableFrom(sType))
                {
                    dp.SetValue(destination, val);
                    continue;
                }

                // 处理 Nullable / 类型转换
                var sUnderlying = Nullable.GetUnderlyingType(sType) ?? sType;
                var dUnderlying = Nullable.GetUnderlyingType(dType) ?? dType;

                // Reached when only nullability differs, for example int? to int or int to int?.
                if (dUnderlying.IsAssignableFrom(sUnderlying))
                {
                    dp.SetValue(destination, val);
                    continue;
                }

                // A null value is never sent to ChangeType, so the destination keeps its current
                // value.
                if (val == null)
                    continue;

                // Convert.ChangeType 支持大多数基础类型转换 (int->long, string->int, guid->string 等)
                try
                {
                    // For example, a long of 5 becomes an int of 5, and the string "12" becomes
                    // the int 12. Any conversion error is swallowed and only this property is left
                    // untouched.
                    var converted = Convert.ChangeType(val, dUnderlying);
                    dp.SetValue(destination, converted);
                }
                catch
                {
                    // 转换失败就跳过该属性（保持目标原值）
                }
            }
        }


        /// <summary>
        /// 把 source 转换为 TDestination 类型的新实例（同名属性拷贝，忽略指定属性）。
        /// </summary>
        public static TDestination ToMapped<TSource, TDestination>(
            this TSource source,
            IEnumerable<string> ignoreProperties = null)
            where TDestination : class, new()
        {
            // A null source gives null, not an empty instance.
            if (source == null)
                return null;

            var destination = new TDestination();
            CopyPropertiesTo(source, destination, ignoreProperties);
            return destination;
        }


        /// <summary>
        /// 将 DTO 转换为指定的子类（支持属性拷贝和Id设置）
        /// </summary>
        /// <typeparam name="TDto">源DTO类型</typeparam>
        /// <typeparam name="TUnity">目标子类类型</typeparam>
        /// <param name="dto">源DTO对象</param>
        /// <param name="id">要设置到子类的Id值（可选）</param>
        /// <returns>转换后的子类对象</returns>
        public static TUnity ToUnityDto<TDto, TUnity>(this TDto dto, Guid? id = null)
    where TDto : class
    where TUnity : TDto, new()
        {
            // Even a null dto yields a new, default-filled instance.
            var unity = new TUnity();
            if (dto == null)
                return unity;

            // 拷贝所有属性
            var dtoProps = typeof(TDto).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var prop in dtoProps)
            {
                // Properties that cannot be both read and written are skipped, as are indexers.
                // Only properties declared on TDto or its bases are copied.
                if (!prop.CanRead || !prop.CanWrite || prop.GetIndexParameters().Length > 0)
                    continue;

                prop.SetValue(unity, prop.GetValue(dto));
            }

            // 显式设置Id属性（确保设置到TUnity的Id）
            if (id.HasValue)
            {
                // The DeclaredOnly lookup runs first so that an Id redeclared on TUnity with new
                // wins over an inherited one. The plain lookup covers an Id that is only
                // inherited.
                var unityIdProp = typeof(TUnity).GetProperty("Id", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                                   ?? typeof(TUnity).GetProperty("Id"); // 兼容继承的Id属性

                if (unityIdProp != null)
                {
                    // The boxed Guid can be assigned to a Guid or Guid? property.
                    unityIdProp.SetValue(unity, id);
                }
            }

            return unity;
        }
    }
}
