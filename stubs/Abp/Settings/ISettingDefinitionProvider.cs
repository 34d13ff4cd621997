// Stand-in for the ABP package Volo.Abp.Settings, which is not served here: defines settings.
namespace Volo.Abp.Settings;

public interface ISettingDefinitionProvider
{
    void Define(ISettingDefinitionContext context);
}
