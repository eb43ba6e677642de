using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Database
{
    /// <summary>
    /// Tests on the portal database share this collection: they run one at a time, since the
    /// folder of the database file is set for the whole process.
    /// </summary>
    [CollectionDefinition("Database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }

    /// <summary>
    /// Base of a database test (put it in [Collection("Database")]): each test gets its own empty
    /// folder, where the start's relative "Data Source=backend.db" (Start/appsettings.json) lands
    /// through SQLite's DataDirectory, and the services of the start's one registration.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        protected readonly string Folder = Directory.CreateTempSubdirectory("backend-db-").FullName;
        protected readonly ServiceProvider Services;

        protected DatabaseTest()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            var configuration = new ConfigurationBuilder()
                .SetBasePath(AppContext.BaseDirectory)
                .AddJsonFile("appsettings.json")
                .Build();
            Services = global::Start.Registration.Build(configuration).BuildServiceProvider();
        }

        /// <summary>
        /// Runs the program's start itself (Start/Program.cs): creates the schema and seeds it.
        /// </summary>
        protected static void RunStart()
        {
            typeof(global::Start.Registration).Assembly.EntryPoint.Invoke(null, new object[] { Array.Empty<string>() });
        }

        public void Dispose()
        {
            Services.Dispose();
            SqliteConnection.ClearAllPools();
            AppDomain.CurrentDomain.SetData("DataDirectory", null);
            Directory.Delete(Folder, true);
        }
    }
}
