using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation;

public class GridStyleSettingProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        // Values are stored as strings, so "true" must be parsed by readers. All are visible to
        // clients and inherited.
        context.Add(
            new SettingDefinition(GridStyleSettingNames.TableSize, "Default", isVisibleToClients: true, isInherited: true),
            new SettingDefinition(GridStyleSettingNames.Bordered, "true", isVisibleToClients: true, isInherited: true),
            new SettingDefinition(GridStyleSettingNames.PaginationPosition, "bottomRight", isVisibleToClients: true, isInherited: true)
                .WithProviders(DefaultValueSettingValueProvider.ProviderName,
                    ConfigurationSettingValueProvider.ProviderName, GlobalSettingValueProvider.ProviderName,
                    TenantSettingValueProvider.ProviderName)
        );
    }
}
