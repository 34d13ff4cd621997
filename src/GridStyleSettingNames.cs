/*
 * Setting-name keys for table display options under the App.TableStyle prefix: border, size and
 * pagination position.
 */
namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 表格样式设置常量
    /// </summary>
    public static class GridStyleSettingNames
    {
        public const string Bordered = "App.TableStyle.Bordered";

        public const string TableSize = "App.TableStyle.TableSize";

        public const string PaginationPosition = "App.TableStyle.PaginationPosition";
    }
}
