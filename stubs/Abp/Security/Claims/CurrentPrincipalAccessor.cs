// Stand-in for the ABP package Volo.Abp.Security, which is not served here: the current principal of the async flow or the request.
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Volo.Abp.Security.Claims;

/// <summary>
/// The principal set by <see cref="Change"/> in this async flow; without one, the user of the
/// current HTTP request (when the host registered IHttpContextAccessor), else Thread.CurrentPrincipal.
/// </summary>
public class CurrentPrincipalAccessor : ICurrentPrincipalAccessor
{
    private readonly AsyncLocal<ClaimsPrincipal> _changed = new();
    private readonly IServiceProvider _serviceProvider;

    public CurrentPrincipalAccessor(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public ClaimsPrincipal Principal =>
        _changed.Value
        ?? _serviceProvider.GetService<IHttpContextAccessor>()?.HttpContext?.User
        ?? Thread.CurrentPrincipal as ClaimsPrincipal;

    public IDisposable Change(ClaimsPrincipal principal)
    {
        var previous = _changed.Value;
        _changed.Value = principal;
        return new DisposeAction(() => _changed.Value = previous);
    }
}
