namespace Domain.Classes
{
    /// <summary>
    /// Attaches one tag to a presentation.
    /// </summary>
    public class PresentationTag : Entity
    {
        /// <summary>
        /// Tag belongs to the table
        /// </summary>
        public Tag Tag { get; set; }
    }
}
