using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 基础的dto
/// </summary>
public abstract class MyPureDto<TPrimaryKey>:PureDto<TPrimaryKey>,IHasConcurrencyStamp
{
    /// <summary>
    /// 时间戳
    /// </summary>
    [DefaultValue(null)]
    [Display(Name = "时间戳")]
    public string ConcurrencyStamp { get; set; }
    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    public DateTime CreationTime { get; set; }
}
