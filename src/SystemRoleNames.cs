namespace Oblalix.Web.Foundation;

/// <summary>
/// 全局预定义系统角色的编码常量。
/// </summary>
public static class SystemRoleNames
{
    /// <summary>
    /// 全局系统角色 「god」 ⚠️ 必须小写。
    /// </summary>
    public const string God = "god";
}
