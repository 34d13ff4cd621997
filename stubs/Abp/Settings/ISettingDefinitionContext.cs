// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: what a provider adds its definitions to.
namespace Volo.Abp.Settings;

public interface ISettingDefinitionContext
{
    void Add(params SettingDefinition[] definitions);
}
