using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 自定义审计Dto
/// </summary>
public abstract class MyFullAuditedDto<TPrimaryKey> : ExtensibleFullAuditedEntityDto<TPrimaryKey>,
    IMultiTenant,
    IHasConcurrencyStamp
{
    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }
    /// <summary>
    /// 时间戳
    /// </summary>
    [Display(Name = "时间戳")]
    [DefaultValue(null)]
    public string ConcurrencyStamp { get; set; }
}
