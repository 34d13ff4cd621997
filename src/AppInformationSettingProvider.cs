/*
 * Registers two ABP settings: the application title, with a fixed default display text, and the
 * home title. Unlike the other providers, neither sets client visibility or restricts its value
 * providers.
 */
using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation;

public class AppInformationSettingProvider : SettingDefinitionProvider
{
    public override void Define(ISettingDefinitionContext context)
    {
        context.Add(
            new SettingDefinition(
                AppInformationSettingNames.AppTitle,
                "示例培训管理系统"
            ),
            new SettingDefinition(
                AppInformationSettingNames.HomeTitle,
                ""
            )
        );
    }
}
