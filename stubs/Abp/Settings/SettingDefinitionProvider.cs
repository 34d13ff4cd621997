// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: the base of the setting definition providers.
using Volo.Abp.DependencyInjection;

namespace Volo.Abp.Settings;

/// <summary>
/// Registered by convention in its module's assembly, which is how the settings module finds it.
/// </summary>
public abstract class SettingDefinitionProvider : ISettingDefinitionProvider, ITransientDependency
{
    public abstract void Define(ISettingDefinitionContext context);
}
