/*
 * Holds the email recipients of an event as a single string.
 */
namespace Domain.DTO
{
    public class NotificationsEventEmailDTO
    {
        public string Emails { get; set; }
    }
}
