using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
///     可选的查询结果
/// </summary>
[Serializable]
public class OptionalResult<T>
{
    /// <summary>
    /// 结果
    /// </summary>
    [Display(Name = "记录结果")]
    [DefaultValue(null)]
    public T Result { get; set; }
    /// <summary>
    /// 有没有结果
    /// </summary>
    [Display(Name = "是否有记录结果")]
    [DefaultValue(true)]
    [Obsolete]
    public bool IsThereResult => HasResult;
    /// <summary>
    /// 有没有结果
    /// </summary>
    [Display(Name = "是否有记录结果")]
    [DefaultValue(true)]
    public bool HasResult { get; set; } = true;
}
