using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// Excel导入结果
/// </summary>
[Serializable]
public class ImportResult
{
    /// <summary>
    /// 导入是否成功
    /// </summary>
    [Display(Name = "导入是否成功")]
    [DefaultValue(false)]
    public bool IsSuccessful { get; set; }

    /// <summary>
    /// 错误结果文件流
    /// </summary>
    [Display(Name = "错误结果文件流")]
    [DefaultValue(null)]
    public byte[] FileByte { get; set; }

    /// <summary>
    /// 导入结果提示
    /// </summary>
    [Display(Name = "导入结果提示")]
    public string ResultsTips { get; set; }

    /// <summary>
    /// 校验失败总条数
    /// </summary>
    [Display(Name = "校验失败总条数")]
    public int TotalErrorCount { get; set; }
}
