/*
 * Table-mapped row linking a user name to a role name. The role constants are the claim values
 * that IsAdmin and IsDeveloper test.
 */
namespace Leader.Entity
{
    [TableName("UserRole")]
    public class RoboticUserRole
    {
        /// <summary>
        /// The default developer account is seeded with both Admin and Dev.
        /// </summary>
        public const string Admin = "Admin";

        public const string Dev = "Dev";

        public string UserName { get; set; }
        public string Role { get; set; }
    }
}
