namespace Domain.Classes
{
    /// <summary>
    /// A translated name for an event entity, keyed by two-letter language initials.
    /// </summary>
    public class EventEntityTranslation : Entity
    {
        /// <summary>
        /// Two-letter abbreviation of event type translation language.
        /// </summary>
        public string Initials { get; set; }

        /// <summary>
        /// Translated name of the event-type.
        /// </summary>
        public string Name { get; set; }

    }
}
