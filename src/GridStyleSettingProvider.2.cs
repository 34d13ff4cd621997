using Volo.Abp.Localization;
using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Default table size, border and pagination position for grids, stored as strings.
/// </summary>
public class GridStyleSettingProvider : SettingDefinitionProvider
{
	public override void Define(ISettingDefinitionContext context)
	{
		context.Add(new SettingDefinition[3]
		{
			new SettingDefinition("App.TableStyle.TableSize", "Default", (ILocalizableString)null, (ILocalizableString)null, true, true, false),
			new SettingDefinition("App.TableStyle.Bordered", "true", (ILocalizableString)null, (ILocalizableString)null, true, true, false),
			new SettingDefinition("App.TableStyle.PaginationPosition", "bottomRight", (ILocalizableString)null, (ILocalizableString)null, true, true, false).WithProviders(new string[4] { "D", "C", "G", "T" })
		});
	}
}
