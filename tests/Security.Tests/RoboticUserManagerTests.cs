using Leader.Entity;
using Leader.Services;
using Xunit;

namespace Security.Tests
{
    public class RoboticUserManagerTests : ConfigDbTest
    {
        readonly RoboticUserManager _users = new RoboticUserManager();

        [Fact]
        public void DefaultAccountsAreMadeOnFirstUse()
        {
            Assert.Equal(_users.EncryptPassword("admin", "admin"), _users.GetUser("admin").Password);
            Assert.Equal(_users.EncryptPassword("leader", "leader"), _users.GetUser("leader").Password);
            Assert.Equal(new[] { "Admin" }, _users.GetUserRole("admin").Select(r => r.Role));
            Assert.Equal(new[] { "Admin", "Dev" }, _users.GetUserRole("leader").Select(r => r.Role).Order());
        }

        [Fact]
        public void CreatedUserIsFoundWithEncryptedPasswordAndNoRoles()
        {
            _users.CreateUser(new RoboticUser { UserName = "bob", Password = "pw", CreateTime = 1 });

            Assert.Equal(_users.EncryptPassword("bob", "pw"), _users.GetUser("bob").Password);
            Assert.Empty(_users.GetUserRole("bob"));
            Assert.Null(_users.GetUser("nobody"));

            _users.CreateUser(new RoboticUser { UserName = "Ann", Password = "pw", CreateTime = 1 });
            Assert.Equal(_users.EncryptPassword("ann", "pw"), _users.GetUser("Ann").Password);
        }

        [Fact]
        public void EncryptPasswordDependsOnNameAndPassword()
        {
            var encrypted = _users.EncryptPassword("bob", "pw");

            Assert.Equal(encrypted, _users.EncryptPassword("bob", "pw"));
            Assert.NotEqual(encrypted, _users.EncryptPassword("bob", "pw2"));
            Assert.NotEqual(encrypted, _users.EncryptPassword("ann", "pw"));
        }
    }
}
