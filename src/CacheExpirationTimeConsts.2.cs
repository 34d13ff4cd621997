namespace Oblalix.Web.Foundation
{
    public class CacheExpirationTimeConsts
    {
        /// <summary>
        /// Compiled into callers as a literal; rebuild dependents after changing it.
        /// </summary>
        public const int RelativeExpirationTime = 10;
    }
}
