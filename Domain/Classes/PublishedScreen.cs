namespace Domain.Classes
{
    /// <summary>
    /// A published screen that shows one presentation.
    /// </summary>
    public class PublishedScreen : Entity
    {
        /// <summary>
        /// Screen's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Screen's description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Screen's presentation
        /// </summary>
        public Presentation Presentation { get; set; }
    }
}
