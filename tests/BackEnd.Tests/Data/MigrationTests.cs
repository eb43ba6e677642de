using BackEnd.Tests.Database;
using Dapper;
using Infra.Context;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Data
{
    /// <summary>
    /// Job 36, as far as it runs on SQLite. AlteracaoUsuarioEmail cannot: its DropColumn makes EF
    /// rebuild the tables from the migration's snapshot, whose "int" keys become "int PRIMARY KEY
    /// AUTOINCREMENT", which SQLite refuses (only INTEGER may autoincrement); and its Down has no
    /// earlier model to rebuild from, so EF refuses DropColumn on SQLite outright. So the file
    /// holds the schema as AlteracaoUsuarioEmail left it, recorded as applied, and Migrate() applies
    /// AlteracaoNomePropriedadeAccess, which the migrator then takes back.
    /// </summary>
    [Collection("Database")]
    public class MigrationTests : DatabaseTest
    {
        private const string First = "20200427145908_AlteracaoUsuarioEmail";

        [Fact]
        public void MigrateRenamesTheAccessFlagAndDownTakesItBack()
        {
            using (var old = Portal())
            {
                old.Execute($@"
                    create table ""__EFMigrationsHistory"" (""MigrationId"" text not null primary key, ""ProductVersion"" text not null);
                    insert into ""__EFMigrationsHistory"" values ('{First}', '3.1.3');
                    create table ""Access"" (""Id"" integer primary key autoincrement, ""AccessDeadline"" timestamp null, ""LifelongAccess"" bool not null default 0);
                    insert into ""Access"" (""LifelongAccess"") values (1);");
            }

            using var scope = Services.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<ModelContext>();
            context.Database.Migrate();
            Assert.Equal(new[] { First, "20200513205040_AlteracaoNomePropriedadeAccess" }, context.Database.GetAppliedMigrations());
            Assert.Equal(new[] { "AccessDeadline", "Id", "LifeLongAccess" }, Columns());
            using (var upgraded = Portal())
                Assert.Equal(1L, upgraded.ExecuteScalar<long>(@"select ""LifeLongAccess"" from ""Access"""));

            context.GetService<IMigrator>().Migrate(First);
            Assert.Equal(new[] { First }, context.Database.GetAppliedMigrations());
            Assert.Equal(new[] { "AccessDeadline", "Id", "LifelongAccess" }, Columns());
        }

        private SqliteConnection Portal() => new SqliteConnection("Data Source=" + Path.Combine(Folder, "backend.db"));

        private string[] Columns()
        {
            using var connection = Portal();
            return connection.Query<string>("select name from pragma_table_info('Access')").OrderBy(c => c, StringComparer.Ordinal).ToArray();
        }
    }
}
