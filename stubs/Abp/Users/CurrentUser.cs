// Stand-in for the ABP package Volo.Abp.Security, which is not served here: reads the current user from the principal's claims.
using System.Security.Claims;
using Volo.Abp.Security.Claims;

namespace Volo.Abp.Users;

/// <summary>
/// Reads each value from the claims of <see cref="ICurrentPrincipalAccessor.Principal"/> when asked,
/// so a change of the principal shows at once. A missing or unparsable id reads as null.
/// </summary>
public class CurrentUser : ICurrentUser
{
    private readonly ICurrentPrincipalAccessor _principalAccessor;

    public CurrentUser(ICurrentPrincipalAccessor principalAccessor)
    {
        _principalAccessor = principalAccessor;
    }

    public Guid? Id => ParseGuid(FindClaim(AbpClaimTypes.UserId)?.Value);

    public string UserName => FindClaim(AbpClaimTypes.UserName)?.Value;

    public string Name => FindClaim(AbpClaimTypes.Name)?.Value;

    public string PhoneNumber => FindClaim(AbpClaimTypes.PhoneNumber)?.Value;

    public string Email => FindClaim(AbpClaimTypes.Email)?.Value;

    public Guid? TenantId => ParseGuid(FindClaim(AbpClaimTypes.TenantId)?.Value);

    public Claim FindClaim(string claimType)
    {
        return _principalAccessor.Principal?.Claims.FirstOrDefault(x => x.Type == claimType);
    }

    private static Guid? ParseGuid(string value)
    {
        return Guid.TryParse(value, out var id) ? id : null;
    }
}
