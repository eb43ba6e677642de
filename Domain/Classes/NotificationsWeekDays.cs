namespace Domain.Classes
{
    /// <summary>
    /// A weekday for recurring notifications: 1 is Sunday and 7 is Saturday.
    /// </summary>
    public class NotificationsWeekDays : Entity
    {
        /// <summary>
        /// Day of the week. ex: 1 => Domingo ... 7 => Sábado
        /// </summary>
        public int WeekDay { get; set; }
    }
}
