namespace Domain.Classes
{
    /// <summary>
    /// A translated name for an event parameter, keyed by two-letter language initials.
    /// </summary>
    public class EventParameterTranslation : Entity
    {

        /// <summary>
        /// Two-letter abbreviation of parameter translation language.
        /// </summary>
        public string Initials { get; set; }

        /// <summary>
        /// Translated name of the parameter.
        /// </summary>
        public string Name { get; set; }

    }
}
