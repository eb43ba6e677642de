// Stand-in for the customer's on-premises data service that ProviderApiOnPremisse posts to:
// the POST endpoints ProviderApiOnPremisse calls, each handing the request's connection string, SQL and filters to
// ProviderMySql, so every answer is computed against MariaDB. Bound to 127.0.0.1; the port comes
// from --urls (or ASPNETCORE_URLS), default http://127.0.0.1:5086.
using System.Text;
using System.Text.RegularExpressions;
using Domain.Classes;
using Domain.DTO;
using Newtonsoft.Json;

namespace OnPremisse
{
    public static class Service
    {
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5086");
            var app = builder.Build();
            var mySql = new ProviderMySql.ProviderMySql();

            app.MapPost("/test-query-and-processing-cost", (TestQueryRequest r) =>
            {
                r.TestQueryValue.Sql = Markers(r.TestQueryValue.Sql, r.TestQueryValue.FilterValue);
                return Answer(() => mySql.TestQueryAndProcessingCost(r.TestQueryValue, r.IdLanguage, r.DataSource));
            });

            // ProviderApiOnPremisse reads this reply as a JSON string holding Base64 of the UTF-8 JSON of the table.
            app.MapPost("/execute-query-dataset", (QueryRequest r) =>
            {
                var table = mySql.ExecuteQueryDataSet(r.ConnectionString, Markers(r.Sql, r.FilterValue), r.FilterValue, r.IdLanguage, out var messages, r.DataSource);
                if (table == null)
                    return Results.Text(string.Join(" | ", messages.Select(m => m.Message)), statusCode: 400);
                return Results.Json(Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(table))));
            });

            // ProviderApiOnPremisse takes the rows only from the key "queryResult".
            app.MapPost("/preview-data", (QueryRequest r) =>
                Answer(() => new { queryResult = mySql.PreviewData(r.ConnectionString, Markers(r.Sql, r.FilterValue), r.FilterValue, r.IdLanguage, r.DataSource) }));

            app.MapPost("/preview-chart-single-data", (SingleChartRequest r) =>
                Answer(() => mySql.PresentationSimpleData(r.ConnectionString, r.Sql, r.GrouperField, r.ValueField, r.FilterValue, r.IdLanguage, r.DataSource)));

            app.MapPost("/preview-chart-multi-data", (MultiChartRequest r) =>
                Answer(() => mySql.PresentationMultiData(r.ConnectionString, r.Sql, r.GrouperField, r.ValueField, r.FilterValue, r.IdLanguage, r.DataSource)));

            app.MapPost("/calculate-processing-cost-query", (CostRequest r) =>
                Answer(() => mySql.CalculateProcessingCostQuery(r.Value, r.LanguageId, r.DataSource)));

            return app;
        }

        // ProviderApiOnPremisse sends Oracle's ":name" markers; ProviderMySql binds each filter as "@name" (its Label
        // without "@"), so the markers of the request's own filters are turned back first.
        private static string Markers(string sql, List<FilterValueDTO> filters) =>
            (filters ?? new List<FilterValueDTO>()).Select(f => f.Label.Replace("@", string.Empty))
                .Aggregate(sql, (text, name) => Regex.Replace(text, ":" + Regex.Escape(name) + @"\b", "@" + name));

        // Replies camelCase JSON; what ProviderMySql throws goes back as a 400 with its message.
        private static IResult Answer(Func<object> run)
        {
            try
            {
                return Results.Json(run());
            }
            catch (Exception e)
            {
                return Results.Text(e.Message, statusCode: 400);
            }
        }
    }

    // The request bodies ProviderApiOnPremisse's view models send.
    public class TestQueryRequest
    {
        public TestQueryAndProcessingCostDTO TestQueryValue { get; set; }
        public DataSource DataSource { get; set; }
        public int IdLanguage { get; set; }
    }

    public class QueryRequest
    {
        public string ConnectionString { get; set; }
        public string Sql { get; set; }
        public List<FilterValueDTO> FilterValue { get; set; }
        public DataSource DataSource { get; set; }
        public int IdLanguage { get; set; }
    }

    public class SingleChartRequest : QueryRequest
    {
        public string GrouperField { get; set; }
        public string ValueField { get; set; }
    }

    public class MultiChartRequest : QueryRequest
    {
        public string[] GrouperField { get; set; }
        public string ValueField { get; set; }
    }

    public class CostRequest
    {
        public BuilderCalculateDTO Value { get; set; }
        public int LanguageId { get; set; }
        public DataSource DataSource { get; set; }
    }
}
