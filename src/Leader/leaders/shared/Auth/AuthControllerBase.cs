/*
 * Implements the /Login endpoint that turns a session id into an authentication cookie, and also
 * signs the caller out. A login first stores a ticket in the ITicketStore, then posts its key here
 * so that SignInAsync can issue the cookie on this HTTP response. A request with no body is
 * treated as a logout. Any failure is logged and reported as Success = false.
 */
using Leader.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace Leader.Controllers
{
    public abstract class AuthControllerBase : Controller
    {
        /// <summary>
        /// Anonymous access is required because the caller has no cookie until this call succeeds.
        /// </summary>
        [AllowAnonymous]
        [HttpPost("/Login")]
        public async Task<LoginResponse> Login([FromBody] LoginRequest request)
        {
            try
            {
                // An empty or null JSON body means logout: RoboticUserManager.DoLogout posts null
                // here, and the default cookie scheme is signed out.
                if (request == null)
                {
                    await this.HttpContext.SignOutAsync();//logout
                    return new LoginResponse { Success = true };
                }
                if (!string.IsNullOrEmpty(request.SessionId))
                {
                    // The ticket must already be in the store under this key.
                    // RoboticUserManager.DoLogin puts it there through StoreAsync, and the
                    // returned key arrives here as SessionId.
                    var store = this.HttpContext.RequestServices.GetService<ITicketStore>();
                    var ticket = await store.RetrieveAsync(request.SessionId);
                    if (ticket != null)
                    {
                        // The principal carries the SessionId claim written by the store, so when
                        // the cookie handler stores the ticket again, MemoryTicketStore keeps the
                        // same key.
                        await this.HttpContext.SignInAsync(ticket.Principal);
                        return new LoginResponse { Success = true };
                    }
                }
            }
            catch (Exception ex)
            {
                this.HttpContext.RequestServices.GetService<ILogger<AuthControllerBase>>().LogError(ex, ex.Message);
            }
            // Reached for an empty SessionId, an unknown key, or after a logged exception.
            return new LoginResponse { Success = false };
        }
    }
}
