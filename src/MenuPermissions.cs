namespace Oblalix.Web.Foundation;

/// <summary>
/// Constant names embed their values, so changing a value means renaming its constant to match.
/// </summary>
public static class MenuPermissions
{
    /// <summary>
    /// MenuUndefined：No dto id.
    /// </summary>
    public const string MenuUndefined = "Undefined";

    /// <summary>
    /// Menu632334580897651154: Dashboard.
    /// </summary>
    public const string Menu632334580897651154 = "632334580897651154";

    /// <summary>
    /// Menu632334580897648363: 系统管理.
    /// </summary>
    public const string Menu632334580897648363 = "632334580897648363";
}
