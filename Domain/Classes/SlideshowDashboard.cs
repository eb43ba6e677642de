namespace Domain.Classes
{
    /// <summary>
    /// A dashboard and its position in the slideshow order.
    /// </summary>
    public class SlideshowDashboard : Entity
    {
        /// <summary>
        /// Dashboard sequency
        /// </summary>
        public int SlideshowSequency { get; set; }

        /// <summary>
        /// Dashboard id of dashboard.
        /// </summary>
        public Dashboard Dashboard { get; set; }
    }
}
