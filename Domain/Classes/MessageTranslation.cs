namespace Domain.Classes
{
    /// <summary>
    /// A translation of a message into a two-letter language code.
    /// </summary>
    public class MessageTranslation : Entity
    {
        /// <summary>
        /// Id of the original message.
        /// </summary>
        public int IdMessage { get; set; }

        /// <summary>
        /// Two-letter code of the language in which the message must be traslated.
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Text containing the translation.
        /// </summary>
        public string Message { get; set; }

    }
}
