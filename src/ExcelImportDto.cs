using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// excel导入导出dto
/// </summary>
public class ExcelImportDto
{
    /// <summary>
    ///     文件key
    /// </summary>
    [DisplayName("文件key")]
    [Display(Name = "文件key")]
    [DefaultValue(null)]
    public string Key { get; set; }

    /// <summary>
    ///     文件数据流
    /// </summary>
    [Display(Name = "文件数据流")]
    [DisplayName("文件数据流")]
    [DefaultValue(null)]
    public byte[] Byte { get; set; }
}
