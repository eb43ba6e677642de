namespace Domain.Classes
{
    /// <summary>
    /// One recipient e-mail address of a notification.
    /// </summary>
    public class NotificationsAddresseeEmails : Entity
    {
        /// <summary>
        /// Email of the person who must receive the alert.
        /// </summary>
        public string Email { get; set; }
    }
}
