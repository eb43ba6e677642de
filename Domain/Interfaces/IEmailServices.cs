namespace Domain.Interfaces
{
    /// <summary>
    /// Sends a single e-mail synchronously and returns nothing.
    /// </summary>
    public interface IEmailServices
    {
        void SendEmail(string emailTo, string subject, string body);
    }
}
