// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: the setting definition providers found.
namespace Volo.Abp.Settings;

public class AbpSettingOptions
{
    public List<Type> DefinitionProviders { get; } = new();
}
