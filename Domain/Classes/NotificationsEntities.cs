namespace Domain.Classes
{
    /// <summary>
    /// One event entity tracked by a notification.
    /// </summary>
    public class NotificationsEntities : Entity
    {
        /// <summary>
        /// Id of event entity.
        /// </summary>
        public EventEntity Entity { get; set; }
    }
}
