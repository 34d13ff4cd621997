/*
 * Defines the menu display mode setting, defaulting to the LeftSide enum name as text, visible to
 * clients and inherited.
 */
using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation;

public class MenuDisplaySettingProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        // WithProviders limits value lookup to defaults, configuration, global and tenant values,
        // so no per-user value is read.
        context.Add(
            new SettingDefinition(
                    MenuDisplaySettingNames.Mode,
                    MenuDisplayMode.LeftSide.ToString(),
                    isVisibleToClients: true,
                    isInherited: true
                )
                .WithProviders(DefaultValueSettingValueProvider.ProviderName,
                    ConfigurationSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName,
                    TenantSettingValueProvider.ProviderName) // 添加全局支持
        );
    }
}
