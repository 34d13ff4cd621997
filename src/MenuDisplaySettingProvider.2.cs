using Volo.Abp.Localization;
using Volo.Abp.Settings;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Menu layout setting, defaulting to the LeftSide member name of MenuDisplayMode.
/// </summary>
public class MenuDisplaySettingProvider : SettingDefinitionProvider
{
	public override void Define(ISettingDefinitionContext context)
	{
		// The default is stored as the enum name, so renaming that member changes the stored
		// value.
		context.Add(new SettingDefinition("App.MenuDisplay.Mode", MenuDisplayMode.LeftSide.ToString(), (ILocalizableString)null, (ILocalizableString)null, true, true, false).WithProviders(new string[4] { "D", "C", "G", "T" }));
	}
}
