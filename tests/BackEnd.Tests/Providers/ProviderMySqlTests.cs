/*
 * Runs ProviderMySql (factory id 2) against the MariaDB at MariaDb.ConnectionString. One test
 * fills a four-row table and reads it through each query and chart method, moving an @minId filter
 * to change which rows come back. The others run a constant select, once with a cost limit and
 * once with no filter list. The table is created by the test and dropped in finally.
 */
using System.Data;
using Domain.DTO;
using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using static BackEnd.Tests.MariaDb;

namespace BackEnd.Tests.Providers
{
    /// <summary>
    /// ProviderMySql, taken from the factory (id 2), against MariaDB; the table is this test's own.
    /// </summary>
    public class ProviderMySqlTests
    {
        private static List<FilterValueDTO> MinId(string value)
        {
            return new List<FilterValueDTO> { new FilterValueDTO { Label = "@minId", Alias = "minId", DataType = "integer", DefaultValue = "1", Value = value } };
        }

        [Fact]
        public void QueriesRowsTableAndCharts()
        {
            string table = "prov_" + Guid.NewGuid().ToString("N");
            Run($"CREATE TABLE {table} (id INT, region VARCHAR(20), month VARCHAR(10), amount DECIMAL(10,2))");
            try
            {
                Run($"INSERT INTO {table} VALUES (1,'north','jan',10),(2,'north','feb',5),(3,'south','jan',7),(4,'south','jan',3)");
                var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(2);
                string sql = $"select id, region, amount from {table} where id >= @minId order by id;";

                // With minId 2, ids 2, 3 and 4 match, giving 3 rows. INT, VARCHAR and DECIMAL
                // columns report INT32, STRING and DECIMAL.
                var test = provider.TestQueryAndProcessingCost(new TestQueryAndProcessingCostDTO { ConnectionString = ConnectionString, Sql = sql, FilterValue = MinId("2") }, 1, null);
                Assert.Empty(test.Messages);
                Assert.Equal(new[] { "id:INT32", "region:STRING", "amount:DECIMAL" }, test.QueryFields.Select(f => f.ColumnName + ":" + f.DataType));
                Assert.Equal(3, test.QueryResult.Count());

                // With minId 3, ids 3 and 4 remain. The id values come back as int, which the cast
                // relies on.
                var rows = provider.ExecuteQuery(ConnectionString, sql, MinId("3"), 1, out var rowMessages).ToList();
                Assert.Empty(rowMessages);
                Assert.Equal(new[] { 3, 4 }, rows.Select(r => (int)((IDictionary<string, object>)r)["id"]));

                // With minId 4, only row 4 is left, and its region is south.
                DataTable dataTable = provider.ExecuteQueryDataSet(ConnectionString, sql, MinId("4"), 1, out var tableMessages);
                Assert.Empty(tableMessages);
                Assert.Equal("south", Assert.Single(dataTable.Rows.Cast<DataRow>())["region"]);

                // An empty Value gives all four rows, the same count the DefaultValue 1 would give
                // with ids 1 to 4.
                Assert.Equal(4, provider.PreviewData(ConnectionString, sql, MinId(""), 1).Count());

                string chartSql = $"select region, month, amount from {table}";
                // Without filters, amounts are summed per region: north 10 + 5 = 15.00 and south 7
                // + 3 = 10.00.
                var single = provider.PresentationSimpleData(ConnectionString, chartSql, "region", "amount", new List<FilterValueDTO>(), 1);
                Assert.Equal(new[] { "north:15.00", "south:10.00" }, single.Select(p => p.Name + ":" + p.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));

                var multi = provider.PresentationMultiData(ConnectionString, chartSql, new[] { "region", "month" }, "amount", new List<FilterValueDTO>(), 1);
                // Series are grouped by region, then month: north has feb 5 and jan 10; south has
                // only jan, 7 + 3 = 10.00.
                Assert.Equal(new[] { "north:feb=5.00,jan=10.00", "south:jan=10.00" },
                    multi.Select(s => s.Name + ":" + string.Join(",", s.Series.Select(p => p.Name + "=" + p.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)))));
            }
            finally
            {
                Run($"DROP TABLE {table}");
            }
        }

        [Fact]
        public void TestQuery_WithCostLimit_GivesRowsAndNoError()
        {
            var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(2);
            // Only Error-type messages are ruled out here; a warning about the cost limit of 1000
            // would not fail the test.
            var test = provider.TestQueryAndProcessingCost(new TestQueryAndProcessingCostDTO { ConnectionString = ConnectionString, Sql = "select 1 as one", FilterValue = new List<FilterValueDTO>(), QueryProcessingCostLimit = 1000 }, 1, null);
            Assert.DoesNotContain(test.Messages, m => m.Type == Domain.Enum.ProviderMessageType.Error);
            // Convert.ToInt64 keeps the check independent of the integer type the driver returns
            // for the constant.
            Assert.Equal(1L, Convert.ToInt64(((IDictionary<string, object>)Assert.Single(test.QueryResult))["one"]));
        }

        [Fact]
        public void ExecuteQueryDataSet_TakesNoFilterList()
        {
            var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(2);
            // A null filter list is accepted and the query still runs with no messages.
            DataTable dataTable = provider.ExecuteQueryDataSet(ConnectionString, "select 1 as one", null, 1, out var messages);
            Assert.Empty(messages);
            Assert.Equal(1L, Convert.ToInt64(Assert.Single(dataTable.Rows.Cast<DataRow>())["one"]));
        }
    }
}
