// Stand-in for the ABP package Volo.Abp.Security, which is not served here: the user of the current principal.
using System.Security.Claims;

namespace Volo.Abp.Users;

public interface ICurrentUser
{
    Guid? Id { get; }

    string UserName { get; }

    string Name { get; }

    string PhoneNumber { get; }

    string Email { get; }

    Guid? TenantId { get; }

    Claim FindClaim(string claimType);
}
