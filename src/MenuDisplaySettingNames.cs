/*
 * Setting key for the menu display mode.
 */
namespace Oblalix.Web.Foundation;

/// <summary>
/// 菜单布局设置字符串Name常量
/// </summary>
public static class MenuDisplaySettingNames
{
    public const string Mode = "App.MenuDisplay.Mode";
}
