using MimeKit;

namespace BackEnd.Tests.Services
{
    /// <summary>
    /// Points the SES stand-in (SES_OUTBOX_DIR) at a fresh folder for one Database test and reads
    /// what was sent there. The Database collection runs alone, after the parallel Mail tests.
    /// </summary>
    public sealed class SesOutbox : IDisposable
    {
        private readonly string previous = Environment.GetEnvironmentVariable("SES_OUTBOX_DIR");
        private readonly string folder = Directory.CreateTempSubdirectory("ses-outbox-").FullName;

        public SesOutbox()
        {
            Environment.SetEnvironmentVariable("SES_OUTBOX_DIR", folder);
        }

        public List<MimeMessage> Mails() =>
            Directory.GetFiles(folder, "*.eml").Order().Select(file => MimeMessage.Load(file)).ToList();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("SES_OUTBOX_DIR", previous);
            Directory.Delete(folder, true);
        }
    }
}
