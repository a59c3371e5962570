/*
 * Table-mapped row for a stored user. It holds the default admin and developer account constants
 * that RoboticUserManager seeds on first lookup, and exposes the creation time as a date.
 */
using System;

namespace Leader.Entity
{
    [TableName("Users")]
    public class RoboticUser
    {
        /// <summary>
        /// The default credentials are used only when GetUser finds no row for these names. The
        /// password is encoded before it is stored.
        /// </summary>
        public const string AdminUserName = "admin";
        public const string AdminPassword = "admin";

        public const string DevUserName = "leader";
        public const string DevPassword = "leader";

        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Creation time in Unix milliseconds, as written by GetUser's seeding.
        /// </summary>
        public long CreateTime { get; set; }

        public DateTimeOffset CreateTime_ => DateTimeOffset.FromUnixTimeMilliseconds(CreateTime);
    }
}
