/*
 * Abstract base for entities that use ABP's full-audited aggregate root and add a nullable
 * TenantId by implementing IMultiTenant. It re-declares the audit, soft-delete, key, concurrency
 * stamp and extra-properties members as auto-property overrides that carry display names,
 * default-value metadata and EF Core column comments. Derived entities build through one of its
 * two protected constructors.
 */
using Volo.Abp.Auditing;
using Volo.Abp.Data;
using Volo.Abp.Domain.Entities.Auditing;
using Volo.Abp.MultiTenancy;
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Microsoft.EntityFrameworkCore;



namespace Oblalix.Web.Foundation;

/// <summary>
/// New instances start with an empty-string ConcurrencyStamp and a fresh, non-null ExtraProperties
/// dictionary. DisableAuditing keeps the stamp out of ABP's audit change tracking, and a null
/// TenantId marks a record that belongs to no tenant.
/// </summary>
public abstract class MyFullAuditedEntity<TKey>
    : FullAuditedAggregateRoot<TKey>, IMultiTenant
{
    /// <summary>
    /// 是否删除
    /// 防止误删除数据
    /// </summary>
    [Display(Name = "是否删除")]
    [DefaultValue(null)]
    [Comment("是否删除")]
    public override bool IsDeleted { get; set; }

    /// <summary>
    /// 删除人id
    /// </summary>
    [Display(Name = "删除人id")]
    [DefaultValue(null)]
    [Comment("删除人id")]
    public override Guid? DeleterId { get; set; }

    /// <summary>
    /// 删除时间
    /// </summary>
    [Display(Name = "删除时间")]
    [DefaultValue(null)]
    [Comment("删除时间")]
    public override DateTime? DeletionTime { get; set; }

    /// <summary>
    /// 最后修改时间
    /// </summary>
    [Display(Name = "最后修改时间")]
    [DefaultValue(null)]
    [Comment("最后修改时间")]
    public override DateTime? LastModificationTime { get; set; }

    /// <summary>
    /// 最后修改人
    /// </summary>
    [Display(Name = "最后修改人id")]
    [DefaultValue(null)]
    [Comment("最后修改人id")]
    public override Guid? LastModifierId { get; set; }

    /// <summary>
    /// 创建时间
    /// </summary>
    [Display(Name = "创建时间")]
    [DefaultValue(null)]
    [Comment("创建时间")]
    public override DateTime CreationTime { get; set; }

    /// <summary>
    /// 创建人
    /// </summary>
    [Display(Name = "创建人id")]
    [DefaultValue(null)]
    [Comment("创建人id")]
    public override Guid? CreatorId { get; set; }


     /// <summary>
    /// 租户Id
    /// </summary>
    [Display(Name = "租户id")]
    [DefaultValue(null)]
    [Comment("租户id")]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// 记录的标识符
    /// </summary>
    [Display(Name = "记录id")]
    [DefaultValue(null)]
    [Comment("记录id")]
    public override TKey Id { get;protected set; }


    /// <summary>
    /// 时间戳
    /// </summary>
    [Display(Name = "时间戳")]
    [DefaultValue(null)]
    [Comment("时间戳")]
    [DisableAuditing]
    public override string ConcurrencyStamp { get; set; } = string.Empty;

    /// <summary>
    /// 字段允许用户任意添加
    /// 格式：
    /// 字段：固定为JSON 的字段名称；
    /// 数据类型：JSON，可以看作是字符串；
    /// 所有实体都从这个类继承(直接或间接)
    /// 存储实体额外属性
    /// 此属性可以用于用户存储自定义属性
    /// </summary>
    [Display(Name = "附加属性")]
    [DefaultValue(null)]
    [Comment("附加属性")]
    public override ExtraPropertyDictionary ExtraProperties { get;protected set; } = new ExtraPropertyDictionary();

    /// <summary>
    /// Leaves Id at default(TKey), so a derived class must assign it through the protected setter
    /// when it needs a key.
    /// </summary>
    protected MyFullAuditedEntity()
    {
    }

    /// <summary>
    /// Hands the id to the base aggregate-root constructor so the entity starts with its key
    /// already set.
    /// </summary>
    protected MyFullAuditedEntity(TKey id)
        : base(id)
    {
    }
}
