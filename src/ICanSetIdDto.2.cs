using System;

namespace Oblalix.Web.Foundation
{
    /// <summary>
    /// 复制操作的时候很有用，页面存在的情况下，可以重新new。
    /// </summary>
    public interface ICanSetIdDto
    {
        /// <summary>
        /// Nullable and settable so a copied DTO can get a new Id.
        /// </summary>
        Guid? Id { get; set; }
    }
}
