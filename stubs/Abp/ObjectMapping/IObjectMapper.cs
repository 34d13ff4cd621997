// Stand-in for the ABP package Volo.Abp.ObjectMapping, which is not served here: maps one object to a new object of another type.
namespace Volo.Abp.ObjectMapping;

/// <summary>
/// Maps objects; AbpAutoMapperModule provides the implementation.
/// </summary>
public interface IObjectMapper
{
    TDestination Map<TSource, TDestination>(TSource source);
}
