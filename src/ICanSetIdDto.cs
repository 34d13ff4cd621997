/*
 * Marks DTOs whose nullable Guid Id can be assigned.
 */
using System;

namespace Oblalix.Web.Foundation;

/// <summary>
/// 加这个接口，单纯是为了导入模板生成时，在转换时，判断能不能赋值。
/// </summary>
public interface ICanSetIdDto
{
    Guid? Id { get; set; }
}
