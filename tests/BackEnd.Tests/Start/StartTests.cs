/*
 * Tests that the start step seeds an empty SQLite database and that running it again changes
 * nothing. RowsPerTable gives a table-by-table row count, compared before and after a second
 * start. One test adds a second profile first. Another runs the start from a folder whose
 * appsettings.json sets a different admin password, and then checks the stored password.
 */
using BackEnd.Tests.Database;
using Cryptography;
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Start
{
    [Collection("Database")]
    public class StartTests : DatabaseTest
    {
        [Fact]
        public void StartSeedsAnEmptyDatabaseOnceAndASecondStartAddsNothing()
        {
            RunStart();
            var seeded = RowsPerTable();

            // Every table StartDatabaseData fills, with what its steps add through the repositories.
            string[] filled = { "Language", "EventType", "EmailLayout", "Provider", "MenuItem", "Company", "AICompanyExtension",
                "Theme", "Profile", "Access", "PermissionRule", "User", "Preferences" };
            // Every listed table must have rows after the first start.
            Assert.All(filled, table => Assert.True(seeded[table] > 0, table + " is empty"));
            using (var scope = Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<ModelContext>();
                // Single also shows the seed created exactly one user.
                var admin = context.User.Include(c => c.Company).Include(c => c.Profile).Include(c => c.Preferences.Theme).Single();
                Assert.Equal("admin", admin.UserName);
                Assert.True(admin.Company.IsAiSystemAdministrator);
                Assert.Equal(admin.Company.Id, context.Profile.Select(c => c.Company.Id).Single());
                Assert.Equal("LIGHT", admin.Preferences.Theme.Name);
            }

            RunStart();
            // Dictionary equality compares every table's count, so any row added by the second
            // start fails here.
            Assert.Equal(seeded, RowsPerTable());
        }

        [Fact]
        public async Task StartOnASeededDatabaseWhoseCompanyHasASecondProfileAddsNothing()
        {
            RunStart();
            using (var scope = Services.CreateScope())
                await scope.ServiceProvider.GetRequiredService<IProfileRepository>().Add(new Profile { Name = "Sales", Description = "Sales", AccessPermissions = new() }, 1);
            var seeded = RowsPerTable();

            RunStart();
            Assert.Equal(seeded, RowsPerTable());
        }

        [Fact]
        public void StartGivesTheAdminThePasswordOfTheSetting()
        {
            // The program reads appsettings.json from its working folder: here a copy with another password.
            File.WriteAllText(Path.Combine(Folder, "appsettings.json"),
                File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Replace("DEFAULT_ADMIN_PASSWORD", "Install-7f3a"));
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Folder);
            try
            {
                RunStart();
            }
            finally
            {
                // Restored before the assertions, so the next test starts from the usual folder.
                Directory.SetCurrentDirectory(previous);
            }

            using var scope = Services.CreateScope();
            Assert.Equal(Convert.ToBase64String(Crypto.Encrypt("Install-7f3a")), scope.ServiceProvider.GetRequiredService<ModelContext>().User.Single().Password);
        }

        private Dictionary<string, long> RowsPerTable()
        {
            using var scope = Services.CreateScope();
            var connection = scope.ServiceProvider.GetRequiredService<ModelContext>().Database.GetDbConnection();
            connection.Open();
            var tables = new List<string>();
            using (var command = connection.CreateCommand())
            {
                // Lists the user tables, leaving out SQLite's own sqlite_ tables.
                command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%'";
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    tables.Add(reader.GetString(0));
            }
            return tables.ToDictionary(table => table, table =>
            {
                using var command = connection.CreateCommand();
                command.CommandText = $"SELECT COUNT(*) FROM \"{table}\"";
                // SQLite's COUNT comes back as a 64-bit integer, hence the long cast.
                return (long)command.ExecuteScalar();
            });
        }
    }
}
