using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 通用 Excel 导入行契约。
/// </summary>
public interface IExcelImportRow
{
    /// <summary>
    /// Gets or sets the error reason.
    /// </summary>
    [Display(Name = "错误原因")]
    string? ErrorReason { get; set; }
}
