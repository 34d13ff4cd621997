/*
 * Reflection-based object mapping helpers. CopyPropertiesTo copies readable source properties onto
 * writable destination properties of the same name, ignoring case, and converts types where it
 * can; ToMapped wraps it for a new instance. ToUnityDto copies the TDto properties of an object
 * into a new derived TUnity instance and can set its Id.
 */
using System.Reflection;

namespace Oblalix.Web.Foundation;

public static class MappingExtensions
{
    public static void CopyPropertiesTo<TSource, TDestination>(
        this TSource source,
        TDestination destination,
        IEnumerable<string> ignoreProperties = null)
        where TDestination : class
    {
        // A null source or destination makes this a no-op.
        if (source == null || destination == null) return;

        // Names to ignore match case-insensitively, so "id" also skips "Id".
        var ignoreSet = new HashSet<string>(ignoreProperties ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);

        var sourceProps = typeof(TSource).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead);

        // Keys ignore case, so destination properties whose names differ only by case make
        // ToDictionary throw.
        var destProps = typeof(TDestination).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite)
            .ToDictionary(p => p.Name, p => p, StringComparer.OrdinalIgnoreCase);

        foreach (var sProp in sourceProps)
        {
            if (ignoreSet.Contains(sProp.Name)) continue;

            if (destProps.TryGetValue(sProp.Name, out var dProp))
            {
                var srcType = sProp.PropertyType;
                var dstType = dProp.PropertyType;
                var value = sProp.GetValue(source);

                // Same or compatible types are assigned as is, including a null value.
                if (dstType.IsAssignableFrom(srcType))
                {
                    dProp.SetValue(destination, value);
                    continue;
                }

                // Unwrapping Nullable lets, for example, an int? source reach an int destination.
                var srcUnderlying = Nullable.GetUnderlyingType(srcType) ?? srcType;
                var dstUnderlying = Nullable.GetUnderlyingType(dstType) ?? dstType;
                if (dstUnderlying.IsAssignableFrom(srcUnderlying))
                {
                    dProp.SetValue(destination, value);
                    continue;
                }

                // The last resort is Convert.ChangeType, so a string "42" becomes int 42. A null
                // value or a failed conversion, such as "abc" to int, leaves the destination
                // property unchanged.
                if (value != null)
                {
                    try
                    {
                        var converted = Convert.ChangeType(value, dstUnderlying);
                        dProp.SetValue(destination, converted);
                    }
                    catch
                    {
                    }
                }
            }
        }
    }

    public static TDestination ToMapped<TSource, TDestination>(
        this TSource source,
        IEnumerable<string> ignoreProperties = null)
        where TDestination : class, new()
    {
        // A null source gives null, not an empty instance.
        if (source == null) return null;

        var destination = new TDestination();
        source.CopyPropertiesTo(destination, ignoreProperties);
        return destination;
    }

    /// <summary>
    /// 通用属性投影映射：将 <paramref name="dto"/> 上所有 <c>CanRead &amp;&amp; CanWrite</c>
    /// 的公开非索引器属性按名称复制到一个新的 <typeparamref name="TUnity"/> 实例上并返回。
    /// 可选地把目标实体的 <c>Id</c> 字段赋值为 <paramref name="id"/>（依赖
    /// <typeparamref name="TUnity"/> 上存在可写的 <c>Id</c> 属性，不要求业务实体实现任何接口）。
    /// </summary>
    /// <typeparam name="TDto">源 DTO 类型。</typeparam>
    /// <typeparam name="TUnity">目标 Unity 类型，须派生自 TDto 且具有无参构造函数。</typeparam>
    /// <param name="dto">源 DTO。允许为空，此时直接返回新的 TUnity 实例。</param>
    /// <param name="id">可选的目标主键值，仅在非空时赋值给 TUnity 上的 Id 属性（按名称反射赋值，无接口依赖）。</param>
    public static TUnity ToUnityDto<TDto, TUnity>(this TDto dto, Guid? id = default)
        where TDto : class
        where TUnity : TDto, new()
    {
        // An instance is created even for a null dto, so callers always get a non-null TUnity.
        var unity = new TUnity();
        if (dto == null) return unity;

        // Properties come from TDto, so members declared only on TUnity are not copied; indexers
        // are excluded because they need arguments.
        var destProps = typeof(TDto).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
            .ToArray();

        foreach (var p in destProps)
        {
            var value = p.GetValue(dto);
            p.SetValue(unity, value);
        }

        // Id is assigned only when a value is given; without one, Id keeps whatever the copy loop
        // set.
        if (id != null)
        {
            // The DeclaredOnly lookup first picks an Id declared on TUnity itself, for example one
            // that hides a base Id. The fallback searches the whole type hierarchy.
            var idProp = typeof(TUnity).GetProperty("Id", BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                         ?? typeof(TUnity).GetProperty("Id");
            // When TUnity has no Id property at all, nothing is set.
            idProp?.SetValue(unity, id);
        }

        return unity;
    }
}
