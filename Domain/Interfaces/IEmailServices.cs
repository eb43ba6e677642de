namespace Domain.Interfaces
{
    /// <summary>
    /// Starts sending a single e-mail without waiting for it and returns nothing.
    /// </summary>
    public interface IEmailServices
    {
        void SendEmail(string emailTo, string subject, string body);
    }
}
