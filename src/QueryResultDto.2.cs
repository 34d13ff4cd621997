using Volo.Abp;
using Volo.Abp.Application.Dtos;
using System.ComponentModel.DataAnnotations;

namespace Oblalix.Web.Foundation;

public abstract class QueryResultDto<TPrimaryKey>: IEntityDto<TPrimaryKey>, IKeyedObject
{
    /// <summary>
    /// A null Id yields an empty key, so all unsaved records share the same key.
    /// </summary>
    public virtual string GetObjectKey()
    {
        return Id?.ToString() ?? string.Empty;
    }
    /// <summary>
    /// 记录id
    /// </summary>
    [Display(Name = "记录id")]
    public TPrimaryKey Id { get; set; }
}
