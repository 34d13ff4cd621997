using AutoMapper;

namespace Oblalix.Web.Foundation;

public static class AutoMapperExtensions
{
    /// <summary>
    /// Ignores every destination member whose name has no source property of the same name, so
    /// AutoMapper's configuration check does not report them as unmapped. Names must match exactly;
    /// types are not compared.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreAllPropertiesDestinationWithout<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> expression)
    {
        var destProps = typeof(TSource).GetProperties().Select(p => p.Name);
        foreach (var prop in typeof(TDestination).GetProperties().Select(p => p.Name).Except(destProps))
        {
            expression.ForMember(prop, opt => opt.Ignore());
        }
        return expression;
    }

    public static IMappingExpression<TSource, TDestination> IgnoreConcurrencyStamp<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> expression)
    {
        // Checked first because ForMember with a name the destination lacks fails when the map is
        // configured.
        if (typeof(TDestination).GetProperty(nameof(BasicInfoDto.ConcurrencyStamp)) != null)
        {
            expression.ForMember(nameof(BasicInfoDto.ConcurrencyStamp), opt => opt.Ignore());
        }
        return expression;
    }

    public static IMappingExpression<TSource, TDestination> IgnoreId<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> expression)
    {
        if (typeof(TDestination).GetProperty(nameof(OwnerBasicInfoDto.Id)) != null)
        {
            expression.ForMember(nameof(OwnerBasicInfoDto.Id), opt => opt.Ignore());
        }
        return expression;
    }

    public static IMappingExpression<TSource, TDestination> IgnoreTenantId<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> expression)
    {
        if (typeof(TDestination).GetProperty(nameof(OwnerBasicInfoDto.TenantId)) != null)
        {
            expression.ForMember(nameof(OwnerBasicInfoDto.TenantId), opt => opt.Ignore());
        }
        return expression;
    }

    /// <summary>
    /// Both helpers skip silently when the destination lacks the member, so this suits any DTO
    /// pair.
    /// </summary>
    public static IMappingExpression<TSource, TDestination> IgnoreIdAndTenantId<TSource, TDestination>(
        this IMappingExpression<TSource, TDestination> expression)
    {
        expression.IgnoreId();
        expression.IgnoreTenantId();
        return expression;
    }
}
