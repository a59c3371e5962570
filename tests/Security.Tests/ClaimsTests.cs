using System.Security.Claims;
using Leader;
using Xunit;

namespace Security.Tests
{
    public class ClaimsTests
    {
        [Fact]
        public void ClaimsAreSetAndReadBack()
        {
            var principal = new ClaimsPrincipal().SetSessionId("s1").SetUserName("bob").SetUserName("ann").SetUserId(7);

            Assert.True(principal.GetSessionId(out var sessionId));
            Assert.Equal("s1", sessionId);
            Assert.Equal("ann", principal.GetUserName());
            Assert.Equal(7, principal.GetUserId());
            Assert.True(principal.GetUserId(out int userId));
            Assert.Equal(7, userId);

            principal.SetValue("UserId", "x");
            Assert.Null(principal.GetUserId());
            Assert.False(principal.GetUserId(out userId));
            Assert.False(new ClaimsPrincipal().GetSessionId(out _));
        }

        [Fact]
        public void RolesMakeAdminAndDeveloper()
        {
            var principal = new ClaimsPrincipal(new ClaimsIdentity("test"));
            Assert.False(principal.IsAdmin());

            principal.AddRole("Admin");
            Assert.True(principal.IsAdmin());
            Assert.False(principal.IsDeveloper());

            principal.AddRole("Dev");
            Assert.True(principal.IsDeveloper());
        }
    }
}
