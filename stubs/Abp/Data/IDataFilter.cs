// Stand-in for the ABP package Volo.Abp.Data, which is not served here: switches data filters (ISoftDelete, IMultiTenant, ...) on and off.
namespace Volo.Abp.Data;

/// <summary>
/// Data filters keyed by a marker type; each filter is on until disabled.
/// </summary>
public interface IDataFilter
{
    /// <summary>
    /// Turns the filter off until the returned scope is disposed.
    /// </summary>
    IDisposable Disable<TFilter>() where TFilter : class;

    bool IsEnabled<TFilter>() where TFilter : class;
}
