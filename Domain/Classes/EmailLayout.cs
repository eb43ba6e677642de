namespace Domain.Classes
{
    /// <summary>
    /// An HTML e-mail template chosen by trigger type, event type and language.
    /// </summary>
    public class EmailLayout : Entity
    {
        /// <summary>
        /// Type of trigger for notification layout.
        /// </summary>
        public string TriggerType { get; set; }

        /// <summary>
        /// Event type for the notification layout.
        /// </summary>
        public string EventType { get; set; }

        /// <summary>
        /// Language of the notification layout.
        /// </summary>
        public Language Language { get; set; }

        /// <summary>
        /// Html and inline css  of the notification layout.
        /// </summary>
        public string HtmlBody { get; set; }
    }
}
