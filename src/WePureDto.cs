using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

using Volo.Abp.Domain.Entities;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 带创建时间和更新时间的对象
/// </summary>
/// <typeparam name="TPrimaryKey"></typeparam>
public abstract class WePureDto<TPrimaryKey> : PureDto<TPrimaryKey>, IHasConcurrencyStamp
{
    /// <summary>
    /// 时间戳
    /// </summary>
    [Display(Name = "时间戳")]
    [DefaultValue(null)]
    public string ConcurrencyStamp { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    public DateTime CreationTime { get; set; }
}
