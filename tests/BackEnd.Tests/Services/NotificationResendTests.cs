/*
 * Tests that resending a notification runs its query against a real MariaDB table and mails the
 * result. The query is stored with a data source of provider 2, and the mail is captured in a
 * SesOutbox folder. The test creates the table, the data source, the query and two notifications,
 * one with a CSV attachment and one with XLSX. It then resends both, reads the saved .eml files
 * back, decodes the attachments and finally checks that each notification has one successful log
 * row. The table is dropped in the finally block even when an assertion fails.
 */
using BackEnd.Tests.Database;
using Cryptography;
using Domain.Classes;
using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using MimeKit;
using NPOI.XSSF.UserModel;

namespace BackEnd.Tests.Services
{
    // Job 9: a notification's report resent over a MariaDB data source (provider 2, picked by the start's
    // factory), mailed by the admin company through the SES stand-in, and its log row.
    [Collection("Database")]
    public class NotificationResendTests : DatabaseTest
    {
        /// <summary>
        /// A new name for each test instance, so runs never meet a table left from an earlier run.
        /// </summary>
        private readonly string table = "resend_" + Guid.NewGuid().ToString("N");

        public NotificationResendTests()
        {
            RunStart();
        }

        private T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        /// <summary>
        /// Language and Query are given only as ids that point at existing rows. The first argument
        /// of Add is the company, 1, the seeded admin company.
        /// </summary>
        private async Task<Notifications> AddNotification(int queryId, string name, string extension)
        {
            var notification = new Notifications
            {
                Name = name,
                Description = "Orders from the north",
                TriggerType = "periodic",
                Status = true,
                Language = new Language { Id = 1 },
                Query = new Query { Id = queryId },
                AttachmentFileExtension = extension,
                AddresseeEmails = new List<NotificationsAddresseeEmails> { new NotificationsAddresseeEmails { Email = "ops@acme.example" } }
            };
            return await Get<INotificationsRepository>().Add(1, notification, 1);
        }

        [Fact]
        public async Task ResendEmailMailsTheReportAsCsvAndAsXlsxAndLogsTheSuccess()
        {
            // Created before the try, so if creation fails there is no DROP for a table that does
            // not exist.
            MariaDb.Run($"CREATE TABLE {table} (id INT, region VARCHAR(20), amount INT)");
            try
            {
                MariaDb.Run($"INSERT INTO {table} VALUES (1, 'north', 10), (2, 'south', 7), (3, 'north', 5)");
                var dataSource = await Get<IDataSourceRepository>().Add(1, new DataSource { Name = "Sales", Provider = new Provider { Id = 2 }, ConnectionString = CryptoAndDecrypto.Encrypt(MariaDb.ConnectionString) });
                // The @region filter defaults to north, so of the three rows only ids 1 (10) and 3
                // (5) come back. The south row is left out.
                var query = await Get<IQueryRepository>().Add(1, new Query
                {
                    Name = "North orders",
                    SqlQuery = $"select id, amount from {table} where region = @region order by id",
                    DataSource = new DataSource { Id = dataSource.Id },
                    Filters = new List<Filter> { new Filter { Label = "@region", Alias = "region", DataType = "string", DefaultValue = "north" } },
                    Tags = new List<Tag>()
                });
                var csv = await AddNotification(query.Id, "Daily north orders", "csv");
                var xlsx = await AddNotification(query.Id, "Weekly north orders", "XLSX");
                string connectionString = (await Get<IDataSourceRepository>().SelectForId(1, dataSource.Id)).GetConnectionStringDecrypt();
                var to = new List<string> { "ops@acme.example", "boss@acme.example" };

                using var outbox = new SesOutbox();
                // Not awaited. The outbox is read straight afterwards, so the mail file must
                // already be written when this call returns.
                Get<ILogNotificarionsService>().ResendEmail(1, csv.Id, to, connectionString);
                Get<ILogNotificarionsService>().ResendEmail(1, xlsx.Id, to, connectionString);

                var mails = outbox.Mails();
                // Mails() sorts the files by name, which is what lets this compare the subjects in
                // send order.
                Assert.Equal(new[] { "Daily north orders", "Weekly north orders" }, mails.Select(m => m.Subject));
                Assert.All(mails, m => Assert.Equal(to, m.To.Mailboxes.Select(a => a.Address)));
                Assert.Contains("<p>Daily north orders</p><p>Orders from the north</p>", mails[0].HtmlBody);

                var attachment = Assert.Single(mails[0].Attachments.OfType<MimePart>());
                Assert.Equal("NotificationData.csv", attachment.FileName);
                var content = new MemoryStream();
                attachment.Content.DecodeTo(content);
                // The UTF-8 byte order mark is trimmed, and TrimEntries drops any \r, so the three
                // lines are the header plus the two north rows.
                var lines = System.Text.Encoding.UTF8.GetString(content.ToArray()).Trim('\uFEFF').Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                Assert.Equal(3, lines.Length);
                Assert.Matches("1.*10", lines[1]);
                Assert.Matches("3.*5", lines[2]);

                attachment = Assert.Single(mails[1].Attachments.OfType<MimePart>());
                Assert.Equal("NotificationData.xlsx", attachment.FileName);
                content = new MemoryStream();
                attachment.Content.DecodeTo(content);
                // DecodeTo leaves the stream at its end, so it is rewound before NPOI reads the
                // workbook.
                content.Position = 0;
                var sheet = new XSSFWorkbook(content).GetSheetAt(0);
                // Reads rows 0 to 2 and columns 0 to 1 row by row: the header, then 1,10 and 3,5.
                Assert.Equal(new[] { "id", "amount", "1", "10", "3", "5" },
                    Enumerable.Range(0, 3).SelectMany(r => Enumerable.Range(0, 2).Select(c => sheet.GetRow(r).GetCell(c).ToString())));

                foreach (var notification in new[] { csv, xlsx })
                {
                    var log = Assert.Single(await Get<ILogNotificationsRepository>().SelectByNotifications(notification.Id));
                    // On failure, the log's translated messages become the assertion text. A null
                    // list becomes an empty one.
                    Assert.True(log.Sucess, string.Join(" | ", log.ReturningMessages?.Select(m => m.TranslatedMessage) ?? []));
                    Assert.Equal(to, log.Emails.Select(e => e.Email));
                }
            }
            finally
            {
                MariaDb.Run($"DROP TABLE {table}");
            }
        }
    }
}
