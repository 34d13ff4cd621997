// Stand-in for the ABP package Volo.Abp.Ddd.Application.Contracts, which is not served here: a request for sorted results.
namespace Volo.Abp.Application.Dtos;

/// <summary>
/// Asks for results in the given order, a dynamic LINQ ordering such as "Name desc, Id".
/// </summary>
public interface ISortedResultRequest
{
    string Sorting { get; set; }
}
