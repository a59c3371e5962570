/*
 * Tests whether a principal, or the user of an HTTP context, holds the Admin or Dev role through
 * IsInRole. Any null along the chain gives false.
 */
using System.Security.Claims;
using System.Security.Principal;
using Microsoft.AspNetCore.Http;

namespace Leader
{
    public static class RoboticUserManagerExtensions
    {
        /// <summary>
        /// check the user is admin.
        /// </summary>
        public static bool IsAdmin(this IPrincipal principal)
        {
            if (principal == null)
                return false;
            // This matches role claims added by AddRole, since those use the default role claim
            // type.
            return principal.IsInRole(Entity.RoboticUserRole.Admin);
        }
        public static bool IsAdmin(this IHttpContextAccessor httpContext)
        {
            return httpContext?.HttpContext?.User?.IsAdmin() == true;
        }
        public static bool IsAdmin(this HttpContext httpContext)
        {
            return httpContext?.User?.IsAdmin() == true;
        }

        /// <summary>
        /// check the user is developer.
        /// </summary>
        public static bool IsDeveloper(this IPrincipal principal)
        {
            if (principal == null)
                return false;
            // Users seeded under the developer default name hold both Dev and Admin, so they pass
            // both checks.
            return principal.IsInRole(Entity.RoboticUserRole.Dev);
        }
        public static bool IsDeveloper(this IHttpContextAccessor httpContext)
        {
            return httpContext?.HttpContext?.User?.IsDeveloper() == true;
        }
        public static bool IsDeveloper(this HttpContext httpContext)
        {
            return httpContext?.User?.IsDeveloper() == true;
        }
    }
}
