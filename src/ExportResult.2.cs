using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
///     Excel导出后的结果dto
/// </summary>
[Serializable]
public class ExportResult
{
    /// <summary>
    ///     是否导出成功
    /// </summary>
    [Display(Name = "导出是否成功")]
    [DefaultValue(null)]
    public bool IsSuccessful { get; set; }

    /// <summary>
    ///     文件流
    /// </summary>
    [Display(Name = "导出结果文件流")]
    [DefaultValue(null)]
    public byte[] FileByte { get; set; }


    /// <summary>
    ///     导出结果
    /// </summary>
    [Display(Name = "导出结果提示")]
    public string ResultsTips { get; set; }
}
