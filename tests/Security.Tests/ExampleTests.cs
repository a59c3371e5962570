using System.Net;
using System.Net.Http.Json;
using System.Security.Claims;
using Leader;
using Leader.Services;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// the login dialog of the tests: posts with the factory's client, which keeps the cookie.
    /// </summary>
    class TestLoginModal : ILoginModal
    {
        readonly HttpClient _client;

        public TestLoginModal(HttpClient client)
        {
            _client = client;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string Password_Old { get; set; }
        public string Password_New1 { get; set; }
        public string Prompt { get; private set; }
        public bool Hidden { get; private set; }

        public async Task<T> InvokeAsync<T>(string url, object arg)
        {
            var response = await _client.PostAsJsonAsync(url, arg);
            return await response.Content.ReadFromJsonAsync<T>();
        }

        public Task Hide()
        {
            Hidden = true;
            return Task.CompletedTask;
        }

        public void ShowPrompt00(string message, int timeout = 5000) => Prompt = message;
        public void ShowPrompt01(string message, int timeout = 5000) => Prompt = message;
        public void ShowPrompt02(string message, int timeout = 5000) => Prompt = message;
        public void ShowPrompt10(string message, int timeout = 5000) => Prompt = message;
        public void ShowPrompt11(string message, int timeout = 5000) => Prompt = message;
        public void ShowPrompt12(string message, int timeout = 5000) => Prompt = message;
        public void ShowPrompt13(string message, int timeout = 5000) => Prompt = message;
    }

    /// <summary>
    /// records whether it was sent on with force-load.
    /// </summary>
    class TestNavigationManager : NavigationManager
    {
        public TestNavigationManager()
        {
            Initialize("http://localhost/", "http://localhost/");
        }

        public bool ForceLoad { get; private set; }

        protected override void NavigateToCore(string uri, NavigationOptions options)
        {
            ForceLoad = options.ForceLoad;
        }
    }

    public class ExampleTests : ConfigDbTest, IClassFixture<WebApplicationFactory<Program>>
    {
        readonly WebApplicationFactory<Program> _factory;
        readonly HttpClient _client;
        readonly RoboticUserManager _users;
        readonly TestNavigationManager _nav = new TestNavigationManager();

        public ExampleTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
            _client = factory.CreateClient();
            _users = factory.Services.GetRequiredService<RoboticUserManager>();
        }

        async Task<TestLoginModal> Login(string userName, string password)
        {
            var modal = new TestLoginModal(_client) { UserName = userName, Password = password };
            await _users.DoLogin(_factory.Services, _nav, modal);
            return modal;
        }

        Task<string> Page() => _client.GetStringAsync("/");

        [Fact]
        public async Task LoginSignsTheClientIn()
        {
            Assert.Equal("User not exist !", (await Login("nobody", "admin")).Prompt);
            Assert.Equal("Password error !", (await Login("admin", "wrong")).Prompt);
            Assert.Contains("Signed in: nobody", await Page());

            var modal = await Login("admin", "admin");
            Assert.True(modal.Hidden);
            Assert.True(_nav.ForceLoad);
            Assert.Contains("Signed in: admin (Admin: True, Developer: False)", await Page());
        }

        [Fact]
        public async Task LogoutSignsTheClientOut()
        {
            var modal = await Login("leader", "leader");
            Assert.Contains("Signed in: leader (Admin: True, Developer: True)", await Page());

            await _users.DoLogout(_factory.Services, _nav, modal);
            Assert.Contains("Signed in: nobody", await Page());
        }

        [Fact]
        public async Task ChangePasswordNeedsTheOldOne()
        {
            var accessor = _factory.Services.GetRequiredService<IHttpContextAccessor>();
            accessor.HttpContext = new DefaultHttpContext { User = new ClaimsPrincipal().SetUserName("admin") };
            var modal = new TestLoginModal(_client) { Password_Old = "wrong", Password_New1 = "secret" };

            await _users.DoChangePassword(_factory.Services, modal);
            Assert.Equal("Password error", modal.Prompt);
            Assert.Equal(_users.EncryptPassword("admin", "admin"), _users.GetUser("admin").Password);

            modal.Password_Old = "admin";
            await _users.DoChangePassword(_factory.Services, modal);
            Assert.True(modal.Hidden);
            Assert.Equal("Password error !", (await Login("admin", "admin")).Prompt);
            Assert.True((await Login("admin", "secret")).Hidden);
            Assert.Contains("Signed in: admin", await Page());
        }
    }

    /// <summary>
    /// a class of its own: UseAuth hands the library the last host's services, so it must not run between the example's tests.
    /// </summary>
    public class CookieAuthTests
    {
        [Fact]
        public async Task AnswersUnauthorizedWithoutCookie()
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseTestServer();
            builder.Services.AddCookieAuth<MemoryTicketStore>("test");
            builder.Services.AddAuthorization();
            await using var app = builder.Build();
            app.UseAuth();
            app.MapGet("/private", () => "private").RequireAuthorization();
            await app.StartAsync();

            var response = await app.GetTestClient().GetAsync("/private");
            Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        }

        [Fact]
        public async Task StoreKeepsTicketOfPrincipalWithSessionId()
        {
            ITicketStore store = new MemoryTicketStore();
            var ticket = new AuthenticationTicket(new ClaimsPrincipal().SetSessionId("session"), "test");

            Assert.Same(ticket, await store.RetrieveAsync(await store.StoreAsync(ticket)));
        }
    }
}
