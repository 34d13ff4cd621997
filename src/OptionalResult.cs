using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 可空结果对象
/// </summary>
/// <typeparam name="T">数据类型</typeparam>
[Serializable]
public class OptionalResult<T>
{
    /// <summary>
    /// 记录结果
    /// </summary>
    [Display(Name = "记录结果")]
    [DefaultValue(null)]
    public T Result { get; set; }

    /// <summary>
    /// 是否有记录结果
    /// </summary>
    [Display(Name = "是否有记录结果")]
    [DefaultValue(true)]
    [Obsolete]
    public bool IsThereResult => HasResult;

    /// <summary>
    /// 是否有记录结果
    /// </summary>
    [Display(Name = "是否有记录结果")]
    [DefaultValue(true)]
    public bool HasResult { get; set; } = true;
}
