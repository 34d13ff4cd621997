// Stand-in for the ABP package Volo.Abp.Data, which is not served here: the data filter state, kept per async flow.
using System.Collections.Concurrent;

namespace Volo.Abp.Data;

/// <summary>
/// Keeps each filter's state in an AsyncLocal, so a scope affects only its own async flow.
/// </summary>
public class DataFilter : IDataFilter
{
    private readonly ConcurrentDictionary<Type, AsyncLocal<bool?>> _states = new();

    public IDisposable Disable<TFilter>() where TFilter : class
    {
        return Set(typeof(TFilter), false);
    }

    public bool IsEnabled<TFilter>() where TFilter : class
    {
        return GetState(typeof(TFilter)).Value ?? true;
    }

    private IDisposable Set(Type filterType, bool enabled)
    {
        var state = GetState(filterType);
        var previous = state.Value;
        state.Value = enabled;
        return new DisposeAction(() => state.Value = previous);
    }

    private AsyncLocal<bool?> GetState(Type filterType)
    {
        return _states.GetOrAdd(filterType, _ => new AsyncLocal<bool?>());
    }
}
