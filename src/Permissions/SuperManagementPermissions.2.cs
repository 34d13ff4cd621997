namespace Oblalix.Web.Foundation.Permissions;

public class SuperManagementPermissions
{
    public const string GroupName = "SuperManagement";
    public static class DevelopmentManagements
    {
        /// <summary>
        /// Names nest by prefix, e.g. "SuperManagement.DevelopmentManagements.ImitateData";
        /// renaming GroupName renames every permission below it.
        /// </summary>
        public const string Default = GroupName + ".DevelopmentManagements";
        public const string ImitateData = Default + ".ImitateData";
        public const string MenuBuild = Default + ".MenuBuild";
        public const string Datapush = Default + ".Datapush";
    }
    public static class SelfserviceManagements
    {
        public const string Default = GroupName + ".SelfserviceManagements";
        public const string New = Default + ".New";
        public const string Edit = Default + ".Edit";
    }
}
