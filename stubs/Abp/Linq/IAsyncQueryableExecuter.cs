// Stand-in for the ABP package Volo.Abp.Ddd.Domain (Volo.Abp.Linq), which is not served here: runs queries asynchronously whatever their provider.
namespace Volo.Abp.Linq;

/// <summary>
/// Runs a query to a count, a list or its first element.
/// </summary>
public interface IAsyncQueryableExecuter
{
    Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);

    Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default);
}
