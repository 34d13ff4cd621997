/*
 * Setting-name keys for app information, each a dotted string under the App.AppInformation prefix,
 * used to look up the app and home titles, an auxiliary title, the home description, two
 * verification values and the menu.
 */
namespace Oblalix.Web.Foundation;

public static class AppInformationSettingNames
{
    public const string AppTitle = "App.AppInformation.AppTitle";

    public const string HomeTitle = "App.AppInformation.HomeTitle";

    public const string AuxiliaryTitle = "App.AppInformation.AuxiliaryTitle";

    public const string HomeDescription = "App.AppInformation.HomeDescription";

    public const string BaiduVerification = "App.AppInformation.BaiduVerification";

    public const string SoVerification = "App.AppInformation.SoVerification";

    /// <summary>系统菜单。</summary>
    public const string AppMenu = "App.AppInformation.AppMenu";
}
