// Stand-in for the ABP package Volo.Abp.AutoMapper, which is not served here: the AutoMapper configuration an application adds to.
using AutoMapper;

namespace Volo.Abp.AutoMapper;

/// <summary>
/// Collects the AutoMapper configuration actions that IObjectMapper's mapper is built from.
/// </summary>
public class AbpAutoMapperOptions
{
    public List<Action<IMapperConfigurationExpression>> Configurators { get; } = new();

    /// <summary>
    /// Adds the AutoMapper profiles found in the assembly of TModule.
    /// </summary>
    public void AddMaps<TModule>()
    {
        var assembly = typeof(TModule).Assembly;
        Configurators.Add(configuration => configuration.AddMaps(assembly));
    }
}
