// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: a request for one sorted page.
namespace Volo.Abp.Application.Dtos;

/// <summary>
/// A request for one page of sorted results; by default the first ten.
/// </summary>
public class PagedAndSortedResultRequestDto : IPagedResultRequest, ISortedResultRequest
{
    public virtual int SkipCount { get; set; }

    public virtual int MaxResultCount { get; set; } = 10;

    public virtual string Sorting { get; set; }
}
