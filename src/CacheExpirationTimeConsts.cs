/*
 * Holds the shared relative cache expiration time, in minutes.
 */
namespace Oblalix.Web.Foundation;

public class CacheExpirationTimeConsts
{
    /// <summary>相对过期时间，单位（分钟）</summary>
    public const int RelativeExpirationTime = 10;
}
