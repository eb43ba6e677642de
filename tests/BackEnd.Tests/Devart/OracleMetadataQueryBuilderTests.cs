/*
 * Checks the text of the metadata queries that OracleMetadataQueryBuilder builds. With the empty
 * privilege set, each query is limited to the current user's own objects. With privileges read by
 * OracleSchemaPrivileges.Create from dictionary tables made through the connection, the granted
 * owner and object names are added to the WHERE clause beside that limit. The same OracleStorage
 * object is given both to Create and to the builder, and callbacks passed to the builder append
 * their own conditions after the owner block.
 */
using Devart.Data.Oracle;
using Devart.Data.Oracle.Entity;

namespace BackEnd.Tests.Devart
{
    public class OracleMetadataQueryBuilderTests
    {
        [Fact]
        public void WithoutPrivilegesQueriesListOnlyTheCurrentUsersObjects()
        {
            using var connection = new OracleConnection("Data Source=:memory:");
            var builder = new OracleMetadataQueryBuilder(connection, new OracleStorage());
            // Instance is the privilege set with no grants; with it, all three queries keep only
            // the owner condition.
            var none = OracleSchemaPrivileges.Instance;

            Assert.Contains("WHERE OWNER = USER", builder.BuildTablesQuery(none, null));
            Assert.Contains("WHERE OWNER = USER", builder.BuildViewsQuery(none, null));
            // The columns query names its table TAB, so its owner condition reads TAB.OWNER rather
            // than OWNER.
            Assert.Contains("WHERE TAB.OWNER = USER", builder.BuildColumnsQuery(none, null));
        }

        [Fact]
        public void GrantedTableAndViewAreNamedInTheirQueries()
        {
            // Each run gets a folder of its own, and the finally block deletes it even when an
            // assert fails.
            string folder = Directory.CreateTempSubdirectory().FullName;
            try
            {
                // The license key is not a SQLite keyword: the stand-in must drop it.
                using var connection = new OracleConnection($"Data Source={Path.Combine(folder, "dict.db")};Pooling=False;DevartLicenseKey=x");
                connection.Open();
                using (var setup = connection.CreateCommand())
                {
                    // ORDERS is granted directly and ORDERS_V through a role, and only ORDERS_V is
                    // listed in ALL_VIEWS; the asserts expect ORDERS in the tables query and
                    // ORDERS_V only in the views queries.
                    setup.CommandText =
                        "CREATE TABLE SESSION_PRIVS (PRIVILEGE TEXT);" +
                        "CREATE TABLE USER_TAB_PRIVS_RECD (OWNER TEXT, TABLE_NAME TEXT, PRIVILEGE TEXT);" +
                        "CREATE TABLE ROLE_TAB_PRIVS (OWNER TEXT, TABLE_NAME TEXT, PRIVILEGE TEXT);" +
                        "CREATE TABLE ALL_VIEWS (OWNER TEXT, VIEW_NAME TEXT);" +
                        "INSERT INTO SESSION_PRIVS VALUES ('CREATE SESSION');" +
                        "INSERT INTO USER_TAB_PRIVS_RECD VALUES ('SALES', 'ORDERS', 'SELECT');" +
                        "INSERT INTO ROLE_TAB_PRIVS VALUES ('SALES', 'ORDERS_V', 'SELECT');" +
                        "INSERT INTO ALL_VIEWS VALUES ('SALES', 'ORDERS_V');";
                    setup.ExecuteNonQuery();
                }
                var storage = new OracleStorage();
                // Create reads the grants through this open connection, so the tables above must
                // already be filled.
                var granted = OracleSchemaPrivileges.Create(connection, storage);
                var builder = new OracleMetadataQueryBuilder(connection, storage);

                string tables = builder.BuildTablesQuery(granted, null);
                // A callback's "AND ..." restricts both the user's own and the granted views.
                string views = builder.BuildViewsQuery(granted, (sb, owner, name) => sb.Append("\r\nAND " + name + " <> 'X'"));
                string viewColumns = builder.BuildViewColumnsQuery(granted, "ORDERS_V", (sb, owner, name) => sb.Append("\r\nAND " + name + " = 'ORDERS_V'"));

                // The granted names sit in a parenthesised OR beside OWNER = USER; ORDERS_V is
                // kept out of the tables query because ALL_VIEWS lists it as a view.
                Assert.Contains("(OWNER = USER OR\r\n(OWNER = 'SALES' AND TABLE_NAME IN ('ORDERS')))", tables);
                Assert.DoesNotContain("ORDERS_V", tables);
                Assert.Contains("(OWNER = USER OR\r\n(OWNER = 'SALES' AND VIEW_NAME IN ('ORDERS_V')))\r\nAND VIEW_NAME <> 'X'", views);
                // In the view columns query the name handed to the callback is the qualified
                // TAB.VIEW_NAME.
                Assert.Contains("\r\nAND TAB.VIEW_NAME = 'ORDERS_V'", viewColumns);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
