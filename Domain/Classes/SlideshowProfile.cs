namespace Domain.Classes
{
    /// <summary>
    /// Grants one profile access to a slideshow.
    /// </summary>
    public class SlideshowProfile : Entity
    {
        /// <summary>
        /// Profile that will have access to the slideshow.
        /// </summary>
        public Profile Profile { get; set; }
    }
}
