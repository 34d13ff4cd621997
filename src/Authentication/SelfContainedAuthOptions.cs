/*
 * Settings for self-contained tokens; issuer and audience share one default string, access
 * lifetime is in minutes (120), refresh lifetime in days (7).
 */
namespace Oblalix.Web.Foundation.Authentication;

public class SelfContainedAuthOptions
{
    public string Issuer { get; set; } = "Oblalix";

    public string Audience { get; set; } = "Oblalix";

    public string SigningKey { get; set; } = string.Empty;

    public int AccessTokenLifetimeMinutes { get; set; } = 120;

    public int RefreshTokenLifetimeDays { get; set; } = 7;
}
