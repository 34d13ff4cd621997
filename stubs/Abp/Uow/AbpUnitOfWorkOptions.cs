// Stand-in for the ABP package Volo.Abp.Uow, which is not served here: how a unit of work is to run.
using System.Data;

namespace Volo.Abp.Uow;

/// <summary>
/// Options of a unit of work: transactional or not, isolation level and timeout (milliseconds).
/// </summary>
public class AbpUnitOfWorkOptions
{
    public bool IsTransactional { get; set; }

    public IsolationLevel? IsolationLevel { get; set; }

    public int? Timeout { get; set; }
}
