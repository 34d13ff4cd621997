using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Domain.Entities;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 带全部审计信息的dto
/// </summary>
/// <typeparam name="TPrimaryKey">主键类型</typeparam>
public abstract class WeFullAuditedDto<TPrimaryKey> : ExtensibleFullAuditedEntityDto<TPrimaryKey>,
    IMultiTenant, IHasConcurrencyStamp
{
    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 数据时间戳，可用于并发控制。
    /// </summary>
    [Display(Name = "时间戳")]
    [DefaultValue(null)]
    public string ConcurrencyStamp { get; set; }
}
