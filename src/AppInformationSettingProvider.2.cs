using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Registers the default app title and an empty home title under the App.AppInformation keys.
/// </summary>
public class AppInformationSettingProvider : SettingDefinitionProvider
{
	public override void Define(ISettingDefinitionContext context)
	{
		context.Add(new SettingDefinition[2]
		{
			new SettingDefinition("App.AppInformation.AppTitle", "示范省中医医师规范化培训管理系统"),
			new SettingDefinition("App.AppInformation.HomeTitle", "")
		});
	}
}
