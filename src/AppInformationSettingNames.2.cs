namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 软件信息设置常量
    /// </summary>
    public static class AppInformationSettingNames
    {
        /// <summary>
        /// These strings are the stored setting keys; renaming one leaves values saved under the
        /// old key unread.
        /// </summary>
        public const string AppTitle = "App.AppInformation.AppTitle";

        public const string HomeTitle = "App.AppInformation.HomeTitle";

        public const string AuxiliaryTitle = "App.AppInformation.AuxiliaryTitle";

        public const string HomeDescription = "App.AppInformation.HomeDescription";

        public const string BaiduVerification = "App.AppInformation.BaiduVerification";

        public const string SoVerification= "App.AppInformation.SoVerification";

        public const string AppMenu = "App.AppInformation.AppMenu";
    }
}
