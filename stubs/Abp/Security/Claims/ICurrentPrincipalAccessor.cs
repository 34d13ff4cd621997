// Stand-in for the ABP package Volo.Abp.Security, which is not served here: gives, and changes for a scope, the current principal.
using System.Security.Claims;

namespace Volo.Abp.Security.Claims;

public interface ICurrentPrincipalAccessor
{
    ClaimsPrincipal Principal { get; }

    /// <summary>
    /// Makes <paramref name="principal"/> current until the result is disposed.
    /// </summary>
    IDisposable Change(ClaimsPrincipal principal);
}
