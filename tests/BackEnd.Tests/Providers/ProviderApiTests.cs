/*
 * Runs ProviderBuilderApi (factory id 5) against an HttpListener on a free loopback port that
 * answers with JSON. ConnectionString is the base URL, and Sql is the path the provider requests
 * under it ("items" arrives as /items). The theory also serves a token endpoint when TypeAuth is
 * 1, and the helper serves a single response with a chosen status and body. Each provider call
 * runs on a worker task and is awaited for at most 30 seconds, then the server task for 5, so a
 * request that never arrives fails the test instead of hanging it.
 */
using System.Net;
using System.Text;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Providers
{
    /// <summary>
    /// ProviderBuilderApi, taken from the factory (id 5), against an API this test serves on
    /// loopback.
    /// </summary>
    public class ProviderApiTests
    {
        [Theory]
        [InlineData(1, "Authorization", "Bearer tok-123")]
        [InlineData(2, "Authorization", "Basic dXNlcjpwYXNz")]
        [InlineData(3, "token", "pass")]
        public void TestQueryAndProcessingCost_ReadsTheApiWithEachAuth(int typeAuth, string header, string expected)
        {
            string baseUrl = $"http://127.0.0.1:{Loopback.FreePort()}/";

            using var server = new HttpListener();
            server.Prefixes.Add(baseUrl);
            server.Start();
            string arrived = null;
            var serving = Task.Run(async () =>
            {
                // TypeAuth 1 needs two requests: one to ApiUrlToken (baseUrl + "token"), whose
                // body carries tok-123, then /items. The expected "Bearer tok-123" shows the token
                // from the first answer is reused. The other auth types make one request.
                for (int i = typeAuth == 1 ? 2 : 1; i > 0; i--)
                {
                    var context = await server.GetContextAsync();
                    // Any path other than /items gets the token body.
                    string body = "{\"token\":\"tok-123\"}";
                    if (context.Request.Url.AbsolutePath == "/items")
                    {
                        // The header is captured only on the /items request, and it is read after
                        // serving has finished.
                        arrived = context.Request.Headers[header];
                        body = "[{\"id\":1,\"name\":\"a\"},{\"id\":2,\"name\":\"b\"}]";
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(bytes);
                    context.Response.Close();
                }
            });

            var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(5);
            var dataSource = new DataSource { TypeAuth = typeAuth, ApiUrlToken = baseUrl + "token", ApiUsername = "user", ApiPassword = "pass" };
            // The call runs on another task because it blocks while the listener task answers it.
            var call = Task.Run(() => provider.TestQueryAndProcessingCost(
                new TestQueryAndProcessingCostDTO { ConnectionString = baseUrl, Sql = "items", FilterValue = new List<FilterValueDTO>() }, 1, dataSource));
            Assert.True(call.Wait(TimeSpan.FromSeconds(30)));
            // Waiting for serving guarantees every expected request arrived, so arrived is set
            // before it is compared.
            Assert.True(serving.Wait(TimeSpan.FromSeconds(5)));

            var result = call.Result;
            Assert.Empty(result.Messages);
            Assert.Equal(expected, arrived);
            // Types are taken from the JSON: the integer id becomes INT64 and the text name
            // becomes STRING.
            Assert.Equal(new[] { "id:INT64", "name:STRING" }, result.QueryFields.Select(f => f.ColumnName + ":" + f.DataType));
            Assert.Equal(new object[] { "a", "b" }, result.QueryResult.Select(r => ((IDictionary<string, object>)r)["name"]));
        }

        // Serves one request with the given status and body, and tests the path "items" through it
        // with token-header auth.
        private static BuilderResultDTO TestAgainst(int status, string body)
        {
            string baseUrl = $"http://127.0.0.1:{Loopback.FreePort()}/";

            using var server = new HttpListener();
            server.Prefixes.Add(baseUrl);
            server.Start();
            var serving = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            });

            var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(5);
            // TypeAuth 3 sends ApiPassword in a "token" header, as the theory's third case shows.
            var dataSource = new DataSource { TypeAuth = 3, ApiPassword = "pass" };
            var call = Task.Run(() => provider.TestQueryAndProcessingCost(
                new TestQueryAndProcessingCostDTO { ConnectionString = baseUrl, Sql = "items", FilterValue = new List<FilterValueDTO>() }, 1, dataSource));
            Assert.True(call.Wait(TimeSpan.FromSeconds(30)));
            Assert.True(serving.Wait(TimeSpan.FromSeconds(5)));
            return call.Result;
        }

        [Fact]
        public void TestQueryAndProcessingCost_ReportsTheApiErrorBody()
        {
            var result = TestAgainst(404, "no such items");
            // The error body of a 404 is carried into the message, inside the "One or more errors
            // occurred." wording of an AggregateException.
            Assert.Equal("Erro ao executar a chamada API: One or more errors occurred. (no such items)", Assert.Single(result.Messages).Message);
        }

        [Fact]
        public void TestQueryAndProcessingCost_TakesANullInTheFirstRow()
        {
            var result = TestAgainst(200, "[{\"id\":1,\"name\":null},{\"id\":2,\"name\":\"b\"}]");
            Assert.Empty(result.Messages);
            // A null in the first row types the name column as OBJECT, even though the second row
            // holds a string, and both rows are still returned.
            Assert.Equal(new[] { "id:INT64", "name:OBJECT" }, result.QueryFields.Select(f => f.ColumnName + ":" + f.DataType));
            Assert.Equal(2, result.QueryResult.Count());
        }

        [Fact]
        public void TestQueryAndProcessingCost_TakesASingleObjectAsOneRow()
        {
            // A top-level JSON object, not an array, is read as a result of exactly one row.
            var result = TestAgainst(200, "{\"id\":1,\"name\":\"a\"}");
            Assert.Empty(result.Messages);
            Assert.Equal(new[] { "id:INT64", "name:STRING" }, result.QueryFields.Select(f => f.ColumnName + ":" + f.DataType));
            Assert.Equal("a", ((IDictionary<string, object>)Assert.Single(result.QueryResult))["name"]);
        }

        [Fact]
        public void ExecuteQueryDataSet_TakesNoFilterList()
        {
            int port = Loopback.FreePort();
            var provider = ProviderFactoryTests.Services().GetRequiredService<IFactory>().GetProvider(5);

            // No filter list, and the empty notification filter list a resend passes; the server
            // port is closed, so the run ends at the connection failure.
            Assert.Null(provider.ExecuteQueryDataSet($"Server=tcp:127.0.0.1,{port};User ID=u;Password=p;Connect Timeout=3;ConnectRetryCount=0;Encrypt=false",
                "select 1 as one", null, 1, out var messages, null, new List<NotificationQueryFilterDTO>()));
            // A null filter list does not stop the call before the connection attempt: the single
            // message is the connection failure behind the usual prefix.
            Assert.StartsWith("Erro ao executar o SQL enviado: ", Assert.Single(messages).Message);
        }
    }
}
