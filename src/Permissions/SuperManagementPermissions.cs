/*
 * Permission name constants for the SuperManagement group, nested by area. Each name is built by
 * string concatenation from GroupName at compile time, so renaming the group changes every
 * permission string.
 */
using Volo.Abp.Reflection;

namespace Oblalix.Web.Foundation.Permissions;

public class SuperManagementPermissions
{
    public const string GroupName = "SuperManagement";

    #region 开发管理
    /// <summary>
    /// 开发管理.
    /// </summary>
    public static class DevelopmentManagements
    {
        /// <summary>
        /// Child names repeat Default plus one segment, e.g.
        /// SuperManagement.DevelopmentManagements.MenuBuild.
        /// </summary>
        public const string Default = GroupName + ".DevelopmentManagements";

        /// <summary>
        /// 开发管理.模拟数据.
        /// </summary>
        public const string ImitateData = GroupName + ".DevelopmentManagements.ImitateData";

        /// <summary>
        /// 开发管理.菜单生成器.
        /// </summary>
        public const string MenuBuild = GroupName + ".DevelopmentManagements.MenuBuild";

        /// <summary>
        /// 开发管理.推送数据.
        /// </summary>
        public const string Datapush = GroupName + ".DevelopmentManagements.Datapush";
    }
    #endregion

    #region 自服务管理
    /// <summary>
    /// 自服务管理.
    /// </summary>
    public static class SelfserviceManagements
    {
        /// <summary>
        /// Same pattern: New and Edit extend SuperManagement.SelfserviceManagements by one segment.
        /// </summary>
        public const string Default = GroupName + ".SelfserviceManagements";

        /// <summary>
        /// 自服务管理.新增.
        /// </summary>
        public const string New = GroupName + ".SelfserviceManagements.New";

        /// <summary>
        /// 自服务管理.编辑.
        /// </summary>
        public const string Edit = GroupName + ".SelfserviceManagements.Edit";
    }
    #endregion
}
