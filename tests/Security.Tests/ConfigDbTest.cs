using Leader.Services;
using Xunit;

// ConfigDb.Instance is shared: tests that point it at their own file run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests
{
    /// <summary>
    /// points ConfigDb at a database file of its own in a temp folder for each test.
    /// </summary>
    public abstract class ConfigDbTest : IDisposable
    {
        readonly string _folder = Directory.CreateTempSubdirectory("Security.Tests").FullName;

        protected ConfigDbTest()
        {
            ConfigDb.Instance.ConnectionStrings = new List<string> { $"Data Source={Path.Combine(_folder, "config.db")}" };
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
