// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: marks an application service.
namespace Volo.Abp.Application.Services;

/// <summary>
/// Marks an application service.
/// </summary>
public interface IApplicationService
{
}
