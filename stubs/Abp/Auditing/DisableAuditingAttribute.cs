// Stand-in for the ABP package Volo.Abp.Auditing.Contracts, which is not served here: marks what is left out of audit logs.
namespace Volo.Abp.Auditing;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property)]
public class DisableAuditingAttribute : Attribute
{
}
