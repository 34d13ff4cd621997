using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
///     Excel导入后的结果dto
/// </summary>
[Serializable]
public class ImportResult
{
    /// <summary>
    ///     是否导入成功
    /// </summary>
    [Display(Name = "导入是否成功")]
    [DefaultValue(null)]
    public bool IsSuccessful { get; set; }

    /// <summary>
    ///     文件流
    /// </summary>
    [Display(Name = "错误结果文件流")]
    [DefaultValue(null)]
    public byte[] FileByte { get; set; }


    /// <summary>
    ///     导入结果
    /// </summary>
    [Display(Name = "导入结果提示")]
    public string ResultsTips { get; set; }
}
