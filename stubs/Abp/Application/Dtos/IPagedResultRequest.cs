// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: a request for one page of results.
namespace Volo.Abp.Application.Dtos;

/// <summary>
/// Asks for MaxResultCount results after skipping SkipCount.
/// </summary>
public interface IPagedResultRequest
{
    int SkipCount { get; set; }

    int MaxResultCount { get; set; }
}
