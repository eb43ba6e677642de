namespace Domain.Classes
{
    /// <summary>
    /// A supported language, identified by its initials such as "pt".
    /// </summary>
    public class Language : Entity
    {
        /// <summary>
        /// Name of the language.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Initials of the language, Ex:=> "pt" for portuguese.
        /// </summary>
        public string Initials { get; set; }
    }
}
