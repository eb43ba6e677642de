/*
 * Compares ProviderApiOnPremisse (factory id 6) with ProviderMySql (id 2) on the same MariaDB.
 * ProviderApiOnPremisse sends its work to the OnPremisse web service started here on a loopback
 * port. The service address reaches the provider only through DataSource.ApiUrlToken. Each data
 * test creates a table with a GUID-based name and starts the service; in finally it stops the
 * service and drops the table. Results are compared as flattened "column=value" strings. The last
 * test checks the messages for a refused statement and for a service that has stopped listening.
 */
using System.Data;
using System.Globalization;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using static BackEnd.Tests.MariaDb;

namespace BackEnd.Tests.Providers
{
    /// <summary>
    /// Job 33: ProviderApiOnPremisse, taken from the factory (id 6), against the stand-in in
    /// stubs/OnPremisse served on loopback; each answer is checked against ProviderMySql (id 2)
    /// running the same SQL on MariaDB.
    /// </summary>
    public class OnPremisseTests
    {
        /// <summary>
        /// Upper bound on starting and stopping the service, so a start that hangs fails the test
        /// instead of blocking it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

        private static WebApplication StartService()
        {
            // Port 0 lets the operating system pick a free port; the address actually bound is
            // read later from app.Urls.
            var app = OnPremisse.Service.Build(new[] { "--urls", "http://127.0.0.1:0" });
            // Blocks until the service listens, because the provider calls that follow are
            // synchronous.
            app.StartAsync().WaitAsync(Timeout).GetAwaiter().GetResult();
            return app;
        }

        /// <summary>
        /// Flattens dictionary rows to text such as "id=2,region=north;id=3,region=south". The
        /// invariant culture prints decimals with a dot, for example 5.00.
        /// </summary>
        private static string Rows(IEnumerable<object> rows)
        {
            return string.Join(";", rows.Select(r => string.Join(",", ((IDictionary<string, object>)r).Select(c => c.Key + "=" + Convert.ToString(c.Value, CultureInfo.InvariantCulture)))));
        }

        /// <summary>
        /// Gives a DataTable the same text shape, with columns in table order, so both providers'
        /// tables compare as plain strings.
        /// </summary>
        private static string Rows(DataTable table)
        {
            return string.Join(";", table.Rows.Cast<DataRow>().Select(r => string.Join(",", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName + "=" + Convert.ToString(r[c], CultureInfo.InvariantCulture)))));
        }

        [Fact]
        public void EachMethodGivesWhatMariaDbGives()
        {
            // The "N" format leaves only hex digits, so the name is a valid unquoted identifier
            // and separate runs never share a table.
            string table = "onprem_" + Guid.NewGuid().ToString("N");
            Run($"CREATE TABLE {table} (id INT, region VARCHAR(20), month VARCHAR(10), amount DECIMAL(10,2))");
            var app = StartService();
            try
            {
                // Inserting inside try means the table is still dropped if the insert or any later
                // step fails.
                Run($"INSERT INTO {table} VALUES (1,'north','jan',10),(2,'north','feb',5),(3,'south','jan',7),(4,'south','jan',3)");
                var factory = ProviderFactoryTests.Services().GetRequiredService<IFactory>();
                IProviderBuilder onPremisse = factory.GetProvider(6), mySql = factory.GetProvider(2);
                // The first bound URL of the running service is the address the provider calls.
                var dataSource = new DataSource { ApiUrlToken = app.Urls.First() };
                string sql = $"select id, region from {table} where id > 1 order by id";
                var none = new List<FilterValueDTO>();

                // A local function builds a fresh DTO for each call, so each provider gets an
                // object of its own rather than one both might change.
                TestQueryAndProcessingCostDTO Test() => new TestQueryAndProcessingCostDTO { ConnectionString = ConnectionString, Sql = sql, FilterValue = none };
                var expected = mySql.TestQueryAndProcessingCost(Test(), 1, dataSource);
                var test = onPremisse.TestQueryAndProcessingCost(Test(), 1, dataSource);
                Assert.Empty(test.Messages);
                // Column names and types must match MySQL's. The rows are checked against fixed
                // text: "where id > 1" leaves ids 2, 3 and 4.
                Assert.Equal(expected.QueryFields.Select(f => f.ColumnName + ":" + f.DataType), test.QueryFields.Select(f => f.ColumnName + ":" + f.DataType));
                Assert.Equal("id=2,region=north;id=3,region=south;id=4,region=south", Rows(test.QueryResult));

                Assert.Equal(Rows(mySql.ExecuteQueryDataSet(ConnectionString, sql, none, 1, out _)), Rows(onPremisse.ExecuteQueryDataSet(ConnectionString, sql, none, 1, out var messages, dataSource)));
                Assert.Empty(messages);
                Assert.Equal(Rows(mySql.PreviewData(ConnectionString, sql, none, 1)), Rows(onPremisse.PreviewData(ConnectionString, sql, none, 1, dataSource)));

                string chartSql = $"select region, month, amount from {table} where id >= @minId";
                // Value "2" is set, so the query uses 2 rather than the DefaultValue 1.
                var minId = new List<FilterValueDTO> { new FilterValueDTO { Label = "@minId", Alias = "minId", DataType = "integer", DefaultValue = "1", Value = "2" } };
                // ProviderApiOnPremisse posts the marker as ":minId"; the stand-in hands it to MySQL as "@minId" again.
                Assert.Equal("id=3,region=south;id=4,region=south", Rows(onPremisse.PreviewData(ConnectionString, $"select id, region from {table} where id > @minId order by id", minId, 1, dataSource)));
                // With id >= 2, the rows kept are 2 (north 5), 3 (south 7) and 4 (south 3). North
                // sums to 5.00 and south to 7 + 3 = 10.00, as the next assert expects.
                var single = onPremisse.PresentationSimpleData(ConnectionString, chartSql, "region", "amount", minId, 1, dataSource);
                Assert.Equal(new[] { "north=5.00", "south=10.00" }, single.Select(p => p.Name + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
                // strict: true makes Assert.Equivalent fail on members present on only one side,
                // not just on differing values.
                Assert.Equivalent(mySql.PresentationSimpleData(ConnectionString, chartSql, "region", "amount", minId, 1), single, strict: true);
                Assert.Equivalent(mySql.PresentationMultiData(ConnectionString, chartSql, new[] { "region", "month" }, "amount", minId, 1),
                    onPremisse.PresentationMultiData(ConnectionString, chartSql, new[] { "region", "month" }, "amount", minId, 1, dataSource), strict: true);

                BuilderCalculateDTO Cost() => new BuilderCalculateDTO { ConnectionString = ConnectionString, Sql = sql, FilterValue = none };
                var expectedCost = mySql.CalculateProcessingCostQuery(Cost(), 1, dataSource);
                var cost = onPremisse.CalculateProcessingCostQuery(Cost(), 1, dataSource);
                // The cost must equal MySQL's, while the messages are compared by their text only.
                Assert.Equal(expectedCost.ProcessingCostQuery, cost.ProcessingCostQuery);
                Assert.Equal(expectedCost.Messages.Select(m => m.Message), cost.Messages.Select(m => m.Message));
            }
            finally
            {
                // Runs even after a failed assert; the service is stopped before the table is
                // dropped.
                app.StopAsync().WaitAsync(Timeout).GetAwaiter().GetResult();
                Run($"DROP TABLE {table}");
            }
        }

        [Fact]
        public void EmptySubselectFilterKeepsOtherNullChecks()
        {
            string table = "onprem_" + Guid.NewGuid().ToString("N");
            Run($"CREATE TABLE {table} (id INT, region VARCHAR(20), amount DECIMAL(10,2), note VARCHAR(10))");
            var app = StartService();
            try
            {
                Run($"INSERT INTO {table} VALUES (1,'north',10,NULL),(2,'north',5,'x'),(3,'south',7,NULL)");
                var onPremisse = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(6);
                var dataSource = new DataSource { ApiUrlToken = app.Urls.First() };
                // The region filter is left empty (its default is bound); "note IS NULL" must stay as written.
                string sql = $"select id, region, amount from {table} where (region = @region OR @region IS NULL) and note IS NULL order by id";
                // The filter has DataType "Subselect" and an empty Value, with DefaultValue
                // "north".
                var region = new List<FilterValueDTO> { new FilterValueDTO { Label = "@region", Alias = "region", DataType = "Subselect", DefaultValue = "north", Value = "" } };

                var test = onPremisse.TestQueryAndProcessingCost(new TestQueryAndProcessingCostDTO { ConnectionString = ConnectionString, Sql = sql, FilterValue = region }, 1, dataSource);
                // Ids 1 and 3 are the rows with note NULL, one per region. So the region condition
                // lets both regions through, while note IS NULL drops row 2. Ids come back as long
                // values.
                Assert.Equal(new object[] { 1L, 3L }, ((IEnumerable<object>)test.QueryResult).Select(r => ((IDictionary<string, object>)r)["id"]));
                var single = onPremisse.PresentationSimpleData(ConnectionString, sql, "region", "amount", region, 1, dataSource);
                // North is 10.00 from row 1 alone and south 7.00 from row 3; row 2's 5 is left out
                // by the note condition.
                Assert.Equal(new[] { "north=10.00", "south=7.00" }, single.Select(p => p.Name + "=" + p.Value.ToString(CultureInfo.InvariantCulture)));
            }
            finally
            {
                app.StopAsync().WaitAsync(Timeout).GetAwaiter().GetResult();
                Run($"DROP TABLE {table}");
            }
        }

        [Fact]
        public void RefusedStatementAndStoppedServiceGiveTheirMessages()
        {
            var onPremisse = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(6);
            var app = StartService();
            var dataSource = new DataSource { ApiUrlToken = app.Urls.First() };
            TestQueryAndProcessingCostDTO Test(string sql) => new TestQueryAndProcessingCostDTO { ConnectionString = ConnectionString, Sql = sql, FilterValue = new List<FilterValueDTO>() };

            // A delete is refused with the forbidden-statement message, not with a database error
            // about the missing table.
            var refused = onPremisse.TestQueryAndProcessingCost(Test("delete from onprem_none"), 1, dataSource);
            Assert.Equal("Erro ao processar! A query contém uma sentença que é proibida: delete", Assert.Single(refused.Messages).Message);

            // Once stopped, the port no longer accepts connections, so the same kind of call now
            // yields a single "Connection refused" message.
            app.StopAsync().WaitAsync(Timeout).GetAwaiter().GetResult();
            var stopped = onPremisse.TestQueryAndProcessingCost(Test("select 1 as one"), 1, dataSource);
            Assert.Contains("Connection refused", Assert.Single(stopped.Messages).Message);
            // ExecuteQueryDataSet reports the same failure behind its own "Erro ao executar o SQL
            // enviado: " prefix.
            onPremisse.ExecuteQueryDataSet(ConnectionString, "select 1 as one", new List<FilterValueDTO>(), 1, out var messages, dataSource);
            Assert.StartsWith("Erro ao executar o SQL enviado: ", Assert.Single(messages).Message);
            Assert.Contains("Connection refused", messages[0].Message);
        }
    }
}
