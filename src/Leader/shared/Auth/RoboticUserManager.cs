/*
 * Manages user accounts and the login, logout and password change flows behind a login modal. User
 * and role lookups lowercase the name, query each database connection from ConfigDb and, on the
 * first pass only, insert the default account or roles when a default name is missing, then query
 * again. DoLogin checks the encoded password, builds a principal with name and role claims, stores
 * it in the ticket store and posts the resulting key to /Login to obtain the cookie. DoLogout
 * posts a null body to the same endpoint, and DoChangePassword re-encodes the new password and
 * updates the row.
 */
using Dapper;
using Leader.Models;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Data;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using Leader.Entity;
using Microsoft.AspNetCore.Components;
#pragma warning disable CS0168

namespace Leader.Services
{
    public class RoboticUserManager
    {
        /// <summary>
        /// The result is Base64 of a SHA-512 hash over a TripleDES encryption that takes the
        /// password twice and the user name. Stored passwords hold this string, and login and
        /// password change compare against freshly encoded input, so the user name passed here must
        /// be the stored, lowercased one.
        /// </summary>
        public string EncryptPassword(string username, string password)
        {
            return Convert.ToBase64String(Crypto.SHA512(
                       Crypto.Encrypt<System.Security.Cryptography.TripleDESCryptoServiceProvider>(Crypto.TripleDES,
                           password,
                           password,
                           username, Encoding.UTF8)));
        }

        bool IsDefaultUserName(string username, out bool admin, out bool dev)
        {
            admin = username.IsEquals(RoboticUser.AdminUserName, true);
            dev = username.IsEquals(RoboticUser.DevUserName, true);
            return admin | dev;
        }

        public RoboticUserRole[] GetUserRole(string username)
        {
            username = username.ToLower();

            // Pass 0 may seed roles and fall through to the next connection. Pass 1 returns
            // whatever the first connection yields, even an empty array. For example, "leader" on
            // an empty table gets Admin and Dev inserted, then pass 1 returns those two rows.
            for (int i = 0; ; i++)
            {
                var conns = ConfigDb.Instance.OpenDb();
                foreach (var db in conns)
                {
                    var roles = db.Query<RoboticUserRole>($@" select * from  {TableName<RoboticUserRole>.Value} where UserName = @UserName ;  ", new { UserName = username }).ToArray();

                    // The roles are seeded only when none exist, on the first pass, and for a
                    // default name. In every other case the current result is returned at once.
                    if (roles.Length == 0 && i == 0 && IsDefaultUserName(username, out var admin, out var dev))//use default user
                    {
                        CreateUserRole(db, new RoboticUserRole { UserName = username, Role = RoboticUserRole.Admin });
                        if (dev)
                            CreateUserRole(db, new RoboticUserRole { UserName = username, Role = RoboticUserRole.Dev });
                    }
                    else
                    {
                        return roles;
                    }
                }
            }
        }

        public RoboticUser GetUser(string username)
        {
            username = username.ToLower();

            // Same two-pass seeding as GetUserRole. The re-query matters because the seeded object
            // holds the plain password, while the stored row holds the encoded one that DoLogin
            // compares.
            for (int i = 0; ; i++)
            {
                var conns = ConfigDb.Instance.OpenDb();
                foreach (var db in conns)
                {
                    var user = db.QueryFirstOrDefault<RoboticUser>($@" select * from {TableName<RoboticUser>.Value} where UserName = @UserName ;  ", new { UserName = username });
                    // The default user is chosen by the admin flag. A name matching neither
                    // default never gets here.
                    if (user == null && i == 0 && IsDefaultUserName(username, out var admin, out var dev))//use default user
                    {
                        user = new RoboticUser
                        {
                            UserName = admin ? RoboticUser.AdminUserName : RoboticUser.DevUserName,
                            Password = admin ? RoboticUser.AdminPassword : RoboticUser.DevPassword,
                            CreateTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                        };

                        CreateUser(db, user);
                    }
                    else
                    {
                        return user;
                    }
                }
            }
        }

        /// <summary>
        /// The update is tried on each connection until one reports exactly one changed row. Only
        /// then is it committed and true returned. Other counts leave the transaction uncommitted
        /// when it is disposed.
        /// </summary>
        bool UpdatePassword(RoboticUser userdata)
        {
            userdata.UserName = userdata.UserName.ToLower();
            var conns = ConfigDb.Instance.OpenDb();
            foreach (var db in conns)
            {
                using var trans = db.BeginTransaction();
                var r = trans.Execute($@"update {TableName<RoboticUser>.Value} set Password=@Password where UserName = @UserName ;", userdata);
                if (r == 1)
                {
                    trans.Commit();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike UpdatePassword, the insert is tried on every connection and nothing is reported
        /// back.
        /// </summary>
        public void CreateUser(RoboticUser data)
        {
            data.UserName = data.UserName.ToLower();
            var conns = ConfigDb.Instance.OpenDb();
            foreach (var db in conns)
            {
                CreateUser(db, data);
            }
        }

        /// <summary>
        /// Errors are caught and ignored, so a caller learns the outcome only by querying again.
        /// </summary>
        void CreateUserRole(IDbConnection db, RoboticUserRole role)
        {
            try
            {
                using var trans = db.BeginTransaction();
                var r = trans.Execute($@"insert into {TableName<RoboticUserRole>.Value} (UserName, Role) values (@UserName, @Role);", role);
                if (r == 1)
                {
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The password is encoded here, so callers pass plain text. The lowercased user name feeds
        /// the encoding, which keeps it consistent with later checks.
        /// </summary>
        void CreateUser(IDbConnection db, RoboticUser data)
        {
            try
            {
                using var trans = db.BeginTransaction();
                var r = trans.Execute($@"insert into {TableName<RoboticUser>.Value} (UserName, Password, CreateTime) values (@UserName, @Password, @CreateTime);", new
                {
                    data.UserName,
                    Password = EncryptPassword(data.UserName, data.Password),
                    data.CreateTime
                });
                if (r == 1)
                {
                    trans.Commit();
                }
            }
            catch (Exception ex)
            {
            }
        }

        public async Task DoLogin(IServiceProvider service, NavigationManager nav, ILoginModal loginModal)
        {
            try
            {
                var data = GetUser(loginModal.UserName);
                if (data != null)
                {
                    // The stored name is used for encoding, so the case of the typed user name
                    // does not affect the check.
                    var pw = EncryptPassword(data.UserName, loginModal.Password);
                    if (data.Password == pw)
                    {
                        var store = service.GetService<ITicketStore>();

                        // Naming an authentication type makes the identity authenticated, which
                        // IsLogin relies on.
                        var principal = new ClaimsPrincipal(new ClaimsIdentity(CookieAuthenticationDefaults.AuthenticationScheme));
                        principal.SetUserName(data.UserName);
                        foreach (var item in GetUserRole(data.UserName))
                        {
                            principal.AddRole(item.Role);
                        }
                        // The ticket store returns the key under which the ticket was saved and
                        // adds it to the principal as the SessionId claim.
                        var sessionId = await store.StoreAsync(new AuthenticationTicket(principal, CookieAuthenticationDefaults.AuthenticationScheme));

                        // A separate HTTP call to /Login is what sets the cookie. The forced
                        // reload afterwards makes the browser send it.
                        var r = await loginModal.InvokeAsync<LoginResponse>("/Login", new { SessionId = sessionId });
                        if (r.Success)
                        {
                            nav.NavigateTo(nav.Uri, true);
                            await loginModal.Hide();
                        }
                        else
                        {
                            loginModal.ShowPrompt00("Unknown error !");
                        }
                    }
                    else
                    {
                        loginModal.ShowPrompt00("Password error !");
                    }
                }
                else
                {
                    loginModal.ShowPrompt00("User not exist !");
                }
            }
            catch (Exception ex)
            {
                loginModal.ShowPrompt00(ex.Message);
            }
        }

        public async Task DoLogout(IServiceProvider service, NavigationManager nav, ILoginModal loginModal, bool navigateToHome = false)
        {
            try
            {
                // A null argument makes /Login sign the caller out.
                var r = await loginModal.InvokeAsync<LoginResponse>("/Login", null);
                if (r.Success)
                {
                    nav.Refresh(true);/*force reload*/
                }
            }
            catch { }
            // The modal is hidden whether or not the logout call succeeded or threw.
            await loginModal.Hide();
        }

        /// <summary>
        /// The method runs synchronously and returns a completed task. The user name comes from the
        /// current request's UserName claim; when that claim is missing, GetUser throws and the
        /// message goes to ShowPrompt00.
        /// </summary>
        public Task DoChangePassword(IServiceProvider service, ILoginModal loginModal)
        {
            try
            {
                var httpc = service.GetService<IHttpContextAccessor>().HttpContext;
                var username = httpc.User.GetUserName();
                var user = GetUser(username);
                if (user != null)
                {
                    if (EncryptPassword(user.UserName, loginModal.Password_Old) != user.Password)
                    {
                        loginModal.ShowPrompt10("Password error");
                        return Task.CompletedTask;
                    }

                    var pw = EncryptPassword(user.UserName, loginModal.Password_New1);
                    user.Password = pw;
                    // The modal closes only when exactly one row was updated. Otherwise no prompt
                    // is shown.
                    if (UpdatePassword(user))
                    {
                        loginModal.Hide();
                    }
                }
            }
            catch (Exception ex)
            {
                loginModal.ShowPrompt00(ex.Message);
            }
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Abstraction over the UI that RoboticUserManager drives. It supplies the entered credentials,
    /// calls endpoints through InvokeAsync and shows prompts. Here ShowPrompt00 receives general
    /// errors and ShowPrompt10 receives the wrong-old-password message.
    /// </summary>
    public interface ILoginModal
    {
        string UserName { get; set; }
        string Password { get; set; }
        string Password_Old { get; set; }
        string Password_New1 { get; set; }

        Task<T> InvokeAsync<T>(string url, object arg);

        Task Hide();

        void ShowPrompt00(string message, int timeout = 5000);
        void ShowPrompt01(string message, int timeout = 5000);
        void ShowPrompt02(string message, int timeout = 5000);

        void ShowPrompt10(string message, int timeout = 5000);
        void ShowPrompt11(string message, int timeout = 5000);
        void ShowPrompt12(string message, int timeout = 5000);
        void ShowPrompt13(string message, int timeout = 5000);
    }
}
