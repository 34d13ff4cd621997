namespace Oblalix.Web.Foundation;

/// <summary>
/// Explicit numbers keep stored values stable if members are reordered.
/// </summary>
public enum MenuDisplayMode
{
    /// <summary>
    ///  顶部菜单
    /// </summary>
    Top = 0,

    /// <summary>
    /// 左侧菜单
    /// </summary>
    LeftSide = 1,

    /// <summary>
    /// 右侧菜单（需要处理宽高两个字段）。
    /// </summary>
    SideRight = 2,
}
