/*
 * Wraps one message text, fixed at construction, as a single notification entry.
 */
namespace Domain.Notify
{
    public class Notification
    {
        public string Message { get; }
        
        public Notification(string message)
        {
            Message = message;
        }


    }
}
