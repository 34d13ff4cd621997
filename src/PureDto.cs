/*
 * Abstract base DTO with a key and a nullable tenant id, plus a validation hook that subclasses
 * override to return ValidationResult entries for the object as a whole.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 无审计信息的对象
/// </summary>
/// <typeparam name="TPrimaryKey"></typeparam>
public abstract class PureDto<TPrimaryKey> : EntityDto<TPrimaryKey>, IMultiTenant, IValidatableObject
{
    /// <summary>
    /// 租户id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 验证方法
    /// </summary>
    /// <param name="validationContext"></param>
    /// <returns></returns>
    public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // The base yields nothing, so a DTO that does not override this method adds no errors of
        // its own here.
        yield break;
    }
}
