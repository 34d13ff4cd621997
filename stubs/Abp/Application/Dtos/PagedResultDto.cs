// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: one page of results with the total count.
namespace Volo.Abp.Application.Dtos;

/// <summary>
/// The items of one page and the number of all matching items.
/// </summary>
public class PagedResultDto<T>
{
    public long TotalCount { get; set; }

    public IReadOnlyList<T> Items { get; set; }

    public PagedResultDto(long totalCount, IReadOnlyList<T> items)
    {
        TotalCount = totalCount;
        Items = items;
    }
}
