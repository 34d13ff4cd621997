// Stand-in for the ABP package Volo.Abp.Ddd.Domain (Volo.Abp.Linq), which is not served here: runs queries asynchronously whatever their provider.
namespace Volo.Abp.Linq;

/// <summary>
/// Enumerates asynchronously when the query supports it (as Entity Framework Core queries do), otherwise synchronously.
/// </summary>
public class AsyncQueryableExecuter : IAsyncQueryableExecuter
{
    public Task<int> CountAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        return Task.FromResult(queryable.Count());
    }

    public async Task<List<T>> ToListAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        if (queryable is IAsyncEnumerable<T> asyncEnumerable)
        {
            var list = new List<T>();
            await foreach (var item in asyncEnumerable.WithCancellation(cancellationToken))
            {
                list.Add(item);
            }

            return list;
        }

        return queryable.ToList();
    }

    public async Task<T> FirstOrDefaultAsync<T>(IQueryable<T> queryable, CancellationToken cancellationToken = default)
    {
        var first = await ToListAsync(queryable.Take(1), cancellationToken);
        return first.FirstOrDefault();
    }
}
