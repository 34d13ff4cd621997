/*
 * Options holding one optional tenant id, null when unset.
 */
using System;

namespace Oblalix.Web.Foundation.MultiTenancy;

public class FixedTenantOptions
{
    public Guid? TenantId { get; set; }
}
