using Dapper;
using Leader.Entity;
using Microsoft.Data.Sqlite;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Leader.Services
{
    /// <summary>
    /// the config databases (SQLite) that hold users and roles.
    /// </summary>
    public class ConfigDb
    {
        public static readonly ConfigDb Instance = new ConfigDb();

        /// <summary>
        /// connection strings of the config databases.
        /// </summary>
        public List<string> ConnectionStrings { get; set; } = new List<string> { "Data Source=config.db" };

        /// <summary>
        /// open every config database, creating the missing tables.
        /// </summary>
        public IDbConnection[] OpenDb()
        {
            return ConnectionStrings.Select(OpenDb).ToArray();
        }

        static IDbConnection OpenDb(string connectionString)
        {
            var db = new SqliteConnection(connectionString);
            db.Open();
            db.Execute($@"create table if not exists {TableName<RoboticUser>.Value} (UserName text primary key, Password text, CreateTime integer);
                create table if not exists {TableName<RoboticUserRole>.Value} (UserName text, Role text, primary key (UserName, Role));");
            return db;
        }
    }
}
