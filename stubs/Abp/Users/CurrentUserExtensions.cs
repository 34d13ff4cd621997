// Stand-in for the ABP package Volo.Abp.Security, which is not served here: the user id that must be there.
namespace Volo.Abp.Users;

public static class CurrentUserExtensions
{
    /// <summary>
    /// The current user's id; throws <see cref="AbpException"/> when there is none.
    /// </summary>
    public static Guid GetId(this ICurrentUser currentUser)
    {
        return currentUser.Id ?? throw new AbpException("There is no current user id (no user has logged in).");
    }
}
