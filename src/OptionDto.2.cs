using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

/// <summary>
///     选项dto
/// </summary>
public class OptionDto
{
    /// <summary>
    ///     选项名
    /// </summary>
    [DisplayName("选项名")]
    [Display(Name = "选项名")]
    [DefaultValue(null)]
    public string Name { get; set; }

    /// <summary>
    ///     选项值
    /// </summary>
    [DisplayName("选项值")]
    [Display(Name = "选项值")]
    [DefaultValue(null)]
    public dynamic Value { get; set; }
    /// <summary>
    ///     选项值
    /// </summary>
    [DisplayName("选项值")]
    [Display(Name = "选项值")]
    [DefaultValue(null)]
    public Guid? GuidValue { get; set; }
}
