/*
 * Reads and writes the user name, user id, session id, role and arbitrary values as claims on a
 * ClaimsPrincipal, and wires up cookie authentication. Lookups scan all identities and take the
 * first matching claim. Setters first remove every claim of that type and then add the new claim
 * to the first non-null identity, creating one when none exists, so each type holds a single
 * value. AddCookieAuth registers the services. UseAuth must then run to capture the application's
 * service provider, because the cookie options read the ticket store from it when they are first
 * built.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.CookiePolicy;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace System.Security.Claims
{
    public static class ClaimsExtensions
    {
        const string claim_UserId = "UserId";
        const string claim_UserName = "UserName";
        const string claim_SessionId = "SessionId";

        /// <summary>
        /// Returns the first claim of the type across identities in order, or null. Null identities
        /// are skipped.
        /// </summary>
        static Claim GetClaim(this ClaimsPrincipal principal, string type)
        {
            foreach (var identity in principal.Identities)
            {
                if (identity == null)
                    continue;
                foreach (var claim in identity.Claims)
                {
                    if (claim.Type == type)
                        return claim;
                }
            }
            return null;
        }

        static void RemoveClaim(this ClaimsPrincipal principal, Claim claim)
        {
            foreach (var identity in principal.Identities)
            {
                identity?.RemoveClaim(claim);
            }
        }

        /// <summary>
        /// Removes every claim of the type one at a time, repeating the lookup until none are left,
        /// so duplicates are cleared as well.
        /// </summary>
        static void RemoveClaim(this ClaimsPrincipal principal, string type)
        {
            while (true)
            {
                var claim = principal.GetClaim(type);
                if (claim == null)
                    break;
                principal.RemoveClaim(claim);
            }
        }

        /// <summary>
        /// With create set, a new identity is added when the principal has none. That identity has
        /// no authentication type, so it does not mark the user as authenticated.
        /// </summary>
        static ClaimsIdentity GetClaimsIdentity(this ClaimsPrincipal principal, bool create)
        {
            foreach (var identity in principal.Identities)
            {
                if (identity != null)
                    return identity;
            }
            if (create)
            {
                var identity = new ClaimsIdentity();
                principal.AddIdentity(identity);
                return identity;
            }
            return null;
        }

        /// <summary>
        /// Replace semantics: for example, SetClaim("UserName", "b") on a principal holding
        /// UserName "a" leaves only "b".
        /// </summary>
        static ClaimsPrincipal SetClaim(this ClaimsPrincipal principal, string type, string value)
        {
            principal.RemoveClaim(type);
            principal.GetClaimsIdentity(true).AddClaim(new Claim(type, value));
            return principal;
        }

        /// <summary>
        /// Returns false when no SessionId claim exists. MemoryTicketStore uses this to decide
        /// whether to mint a new key.
        /// </summary>
        public static bool GetSessionId(this ClaimsPrincipal principal, out string sessionId)
        {
            sessionId = principal.GetClaim(claim_SessionId)?.Value;
            return sessionId != null;
        }

        public static ClaimsPrincipal SetSessionId(this ClaimsPrincipal principal, string sessionId)
        {
            return principal.SetClaim(claim_SessionId, sessionId);
        }

        public static string GetUserName(this ClaimsPrincipal principal)
        {
            return principal.GetClaim(claim_UserName)?.Value;
        }

        public static ClaimsPrincipal SetUserName(this ClaimsPrincipal principal, string username)
        {
            return principal.SetClaim(claim_UserName, username);
        }

        /// <summary>
        /// Returns null only when the claim is absent. The conversion of the text is left to
        /// ToInt32.
        /// </summary>
        public static int? GetUserId(this ClaimsPrincipal principal)
        {
            var value = principal.GetClaim(claim_UserId)?.Value;
            if (value == null)
                return null;
            return value.ToInt32();
        }

        /// <summary>
        /// userId stays 0 and false is returned when the claim is missing. Otherwise the result
        /// comes from ToInt32.
        /// </summary>
        public static bool GetUserId(this ClaimsPrincipal principal, out int userId)
        {
            userId = 0;
            var value = principal.GetClaim(claim_UserId)?.Value;
            if (value == null)
                return false;
            return value.ToInt32(ref userId);
        }

        public static ClaimsPrincipal SetUserId(this ClaimsPrincipal principal, int userId)
        {
            return principal.SetClaim(claim_UserId, userId.ToString());
        }

        /// <summary>
        /// Role claims use ClaimTypes.Role, the default role claim type that IsInRole checks. Only
        /// the first role claim is compared before another is added.
        /// </summary>
        public static ClaimsPrincipal AddRole(this ClaimsPrincipal principal, string role)
        {
            if (principal.GetClaim(ClaimTypes.Role)?.Value != role)
                principal.GetClaimsIdentity(true).AddClaim(new Claim(ClaimTypes.Role, role));
            return principal;
        }

        public static ClaimsPrincipal SetValue(this ClaimsPrincipal principal, string name, string value)
        {
            return principal.SetClaim(name, value);
        }
    }
}

namespace Leader
{
    public static class AuthExtensions
    {
        /// <summary>
        /// Set by UseAuth and read later when the cookie options are first materialized.
        /// </summary>
        static IServiceProvider _services;

        /// <summary>
        /// check the user is login.
        /// </summary>
        public static bool IsLogin(this IHttpContextAccessor httpContext)
        {
            // True only when every link exists and the identity reports that it is authenticated.
            // A null accessor, context or user gives false.
            return httpContext?.HttpContext?.User?.Identity?.IsAuthenticated == true;
        }
        public static bool IsLogin(this HttpContext httpContext)
        {
            return httpContext?.User?.Identity?.IsAuthenticated == true;
        }

        /// <summary>
        /// add auth service.
        /// </summary>
        public static IServiceCollection AddCookieAuth<TicketStore>(this IServiceCollection services, string scheme)
            where TicketStore : ITicketStore
        {
            services.Configure<CookiePolicyOptions>(options =>
            {
                // Consent is always required, so the cookie policy middleware can hold back
                // non-essential cookies until the user consents.
                options.CheckConsentNeeded = context => true;
                options.MinimumSameSitePolicy = SameSiteMode.None;
            });

            services
                .AddAuthentication(options =>
                {
                    options.DefaultScheme = CookieAuthenticationDefaults.AuthenticationScheme;
                })
                .AddCookie(CookieAuthenticationDefaults.AuthenticationScheme, options =>
                {
                    options.Cookie.Name = scheme;
                    // The options are built lazily, after UseAuth has stored the provider. If they
                    // are resolved before UseAuth, _services is still null.
                    options.SessionStore = _services.GetService<ITicketStore>();
                    // API-style behaviour: unauthenticated requests get a 401 instead of a
                    // redirect to a login page.
                    options.Events.OnRedirectToLogin = context =>
                    {
                        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                        return Task.CompletedTask;
                    };
                });

            // The store is a singleton, so every request and the cookie handler share one
            // instance. ActivatorUtilities fills the constructor parameters of TicketStore from
            // the container.
            services.AddSingleton(serviceProvider =>
            {
                return (ITicketStore)ActivatorUtilities.CreateInstance<TicketStore>(serviceProvider);
            });

            // Resolves to the current request's user, or to null when no accessor or context is
            // available.
            services.AddTransient<IPrincipal>(service => service
                .GetService<IHttpContextAccessor>()?.HttpContext?.User);

            return services;
        }

        /// <summary>
        /// add auth middleware.
        /// </summary>
        public static IApplicationBuilder UseAuth(this IApplicationBuilder app)
        {
            // The provider is captured before the middleware is added. Authentication comes before
            // authorization so that the policies see the signed-in user.
            Interlocked.Exchange(ref _services, app.ApplicationServices);
            app.UseCookiePolicy();
            app.UseAuthentication();
            app.UseAuthorization();
            return app;
        }
    }
}
