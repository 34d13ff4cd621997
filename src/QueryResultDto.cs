using System;
using System.ComponentModel.DataAnnotations;

using Volo.Abp;
using Volo.Abp.Application.Dtos;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 查询结果dto
/// </summary>
/// <typeparam name="TPrimaryKey"></typeparam>
[Serializable]
public abstract class QueryResultDto<TPrimaryKey> : IEntityDto<TPrimaryKey>, IKeyedObject
{
    /// <summary>
    /// 记录id
    /// </summary>
    [Display(Name = "记录id")]
    public TPrimaryKey Id { get; set; }

    /// <summary>
    /// 所有资源实体的唯一id
    /// </summary>
    /// <returns>
    /// 唯一id
    /// </returns>
    public virtual string GetObjectKey() => Id?.ToString() ?? string.Empty;
}
