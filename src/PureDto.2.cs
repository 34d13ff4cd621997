using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Volo.Abp.Application.Dtos;
using Volo.Abp.MultiTenancy;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 基础的dto
/// </summary>
public abstract class PureDto<TPrimaryKey>:EntityDto<TPrimaryKey>, IMultiTenant,IValidatableObject
{
    /// <summary>
    /// Adds no checks by default; derived DTOs override this to add their own cross-field rules.
    /// </summary>
    public virtual IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
       yield break;
    }

    /// <summary>
    /// 租户Id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    public System.Guid? TenantId { get; set; }
}
