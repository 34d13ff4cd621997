// Stand-in for the ABP package Volo.Abp.Security, which is not served here: the claim types the current user is read from.
using System.Security.Claims;

namespace Volo.Abp.Security.Claims;

public static class AbpClaimTypes
{
    public static string UserId { get; set; } = ClaimTypes.NameIdentifier;

    public static string UserName { get; set; } = ClaimTypes.Name;

    public static string Name { get; set; } = ClaimTypes.GivenName;

    public static string PhoneNumber { get; set; } = "phone_number";

    public static string Email { get; set; } = ClaimTypes.Email;

    public static string TenantId { get; set; } = "tenantid";
}
