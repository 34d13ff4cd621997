using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Excel导入参数对象
/// </summary>
public class ExcelImportDto
{
    /// <summary>
    /// 文件key
    /// </summary>
    [Display(Name = "文件key")]
    [DefaultValue(null)]
    public string Key { get; set; }
}
