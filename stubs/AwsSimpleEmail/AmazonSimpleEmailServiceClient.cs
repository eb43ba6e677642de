// Stand-in for Amazon SES (AWSSDK.SimpleEmail is not served): each raw message it is asked
// to send is written as an .eml file into the folder named by SES_OUTBOX_DIR
// (default: <temp>/ses-outbox), so a run can read what was sent.
using Amazon.SimpleEmail.Model;

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        public AmazonSimpleEmailServiceClient(RegionEndpoint region)
        {
        }

        public AmazonSimpleEmailServiceClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region)
        {
        }

        public static string OutboxFolder =>
            Environment.GetEnvironmentVariable("SES_OUTBOX_DIR") ?? Path.Combine(Path.GetTempPath(), "ses-outbox");

        public async Task SendRawEmailAsync(SendRawEmailRequest request)
        {
            Directory.CreateDirectory(OutboxFolder);
            string file = Path.Combine(OutboxFolder, DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N") + ".eml");
            await File.WriteAllBytesAsync(file, request.RawMessage.Data.ToArray());
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class RawMessage
    {
        public RawMessage(MemoryStream data)
        {
            Data = data;
        }

        public MemoryStream Data { get; }
    }

    public class SendRawEmailRequest
    {
        public RawMessage RawMessage { get; set; }
    }
}
