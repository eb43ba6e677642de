/*
 * Tests connection-string lookup by alias, mail sending, and theme lookup by name, each resolved
 * from the application's service registration. The connection-string tests write connections.json
 * files into the test's Folder and make it the working directory for the call. They always restore
 * the previous directory in finally. The Secrets Manager test builds its own provider from
 * in-memory settings and serves one secret from an HttpListener on loopback. The mail test polls
 * the root folder until a new file holding its unique subject appears. Only the theme test seeds
 * the database.
 */
using System.Net;
using System.Text;
using System.Text.Json;
using BackEnd.Tests.Database;
using Domain.Interfaces;
using Domain.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Services
{
    // Jobs 10-12: connection strings by alias, EmailServices.SendEmail and the theme by name, through the
    // start's registration. The Database collection runs alone, so changing the working folder is safe here.
    [Collection("Database")]
    public class SettingsServicesTests : DatabaseTest
    {
        /// <summary>
        /// The longest the mail test polls for the saved file before Task.Delay's cancellation
        /// fails it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        private T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        [Fact]
        public void ConnectionStringsResolveByAliasFromConnectionsJsonWithTheLicenceKeyAppended()
        {
            Assert.Equal("Data Source=backend.db", new Infra.Util.ConnectionString().Get(global::Start.Registration.PortalDatabaseAlias));
            Assert.Throws<ArgumentException>(() => new Infra.Util.ConnectionString().Get("Unknown"));

            string environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT") ?? "Development";
            string previous = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Folder);
            try
            {
                File.WriteAllText("connections.json", "{ \"Wms\": \"Data Source=wms.db\", \"Sales\": \"Data Source=sales.db\", \"DevartLicenseKey\": \";License Key=trial\" }");
                // Overrides Sales only, so Wms still comes from the base file. Both still get the
                // base file's license key.
                File.WriteAllText($"connections.{environment}.json", "{ \"Sales\": \"Data Source=sales-dev.db\" }");
                var connections = Get<ConnectionStringServices>();

                // The key's value is appended as written: with its leading ";" it becomes one more keyword.
                Assert.Equal("Data Source=wms.db;License Key=trial", connections.GetConnectionString("Wms"));
                Assert.Equal("Data Source=sales-dev.db;License Key=trial", connections.GetConnectionString("Sales"));
                Assert.Equal("", connections.GetConnectionString("Unknown"));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }

        [Fact]
        public void ConnectionStringsFallBackToConnectionsJsonForAnAliasTheSecretLacks()
        {
            // Secrets Manager served on loopback, reached through the SDK's endpoint variable.
            string baseUrl = $"http://127.0.0.1:{Loopback.FreePort()}/";
            using var server = new HttpListener();
            server.Prefixes.Add(baseUrl);
            server.Start();
            // Answers exactly one request with a GetSecretValue-style body whose SecretString
            // holds the aliases as JSON.
            _ = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                string secret = "{ \"Sales\": \"Data Source=sales.db\", \"DevartLicenseKey\": \";License Key=secret\" }";
                context.Response.ContentType = "application/x-amz-json-1.1";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { Name = "Portal", SecretString = secret })));
                context.Response.Close();
            });
            var services = global::Start.Registration.Build(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["AwsSecrets:IsSecretsActive"] = "true", ["AwsSecrets:SecretName"] = "Portal",
                ["AwsSecrets:AwsAccessKeyId"] = "key", ["AwsSecrets:awsSecretAccessKey"] = "secret"
            }).Build()).BuildServiceProvider();

            string previous = Directory.GetCurrentDirectory();
            Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SECRETS_MANAGER", baseUrl);
            Directory.SetCurrentDirectory(Folder);
            try
            {
                File.WriteAllText("connections.json", "{ \"Wms\": \"Data Source=wms.db\", \"DevartLicenseKey\": \";License Key=trial\" }");
                var connections = services.GetRequiredService<ConnectionStringServices>();
                // Sales comes from the secret with the secret's key. Wms is missing from the
                // secret, so it comes from connections.json with that file's key. The key follows
                // the source that held the alias.
                Assert.Equal("Data Source=sales.db;License Key=secret", connections.GetConnectionString("Sales"));
                Assert.Equal("Data Source=wms.db;License Key=trial", connections.GetConnectionString("Wms"));
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
                Environment.SetEnvironmentVariable("AWS_ENDPOINT_URL_SECRETS_MANAGER", null);
                services.Dispose();
            }
        }

        [Fact]
        public async Task SendEmailIsSavedByFluentEmailsDefaultSender()
        {
            // FluentEmail's default sender saves each mail as a file in the root folder.
            var before = Directory.GetFiles("/").ToHashSet();
            string subject = "Report " + Guid.NewGuid().ToString("N");
            Get<IEmailServices>().SendEmail("ops@acme.example", subject, "<p>Ready</p>");

            string saved = null;
            using var timeout = new CancellationTokenSource(Wait);
            while (saved == null)
            {
                // The GUID in the subject keeps other files from matching. The body check waits
                // until the file holds the whole message.
                saved = Directory.GetFiles("/").Except(before).FirstOrDefault(f => File.ReadAllText(f).Contains(subject) && File.ReadAllText(f).TrimEnd().EndsWith("<p>Ready</p>"));
                if (saved == null)
                    await Task.Delay(100, timeout.Token);
            }
            try
            {
                string mail = File.ReadAllText(saved);
                Assert.Contains("From:  <portal@example.com>", mail);
                Assert.Contains("To:  <ops@acme.example>", mail);
                Assert.Contains("Subject: " + subject, mail);
            }
            finally
            {
                File.Delete(saved);
            }
        }

        [Fact]
        public async Task GetByNameReturnsTheThemeOfThatName()
        {
            // This class has no constructor that seeds, so only this test needs RunStart.
            RunStart();
            var dark = await Get<IThemeServices>().GetByName("DARK");
            Assert.Equal(("DARK", "#212121", 1), (dark.Name, dark.Header, dark.Company.Id));
            Assert.Null(await Get<IThemeServices>().GetByName("SEPIA"));
        }
    }
}
