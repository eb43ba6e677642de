namespace Domain.Classes
{
    /// <summary>
    /// A screen identified by its URL.
    /// </summary>
    public class Screen : Entity
    {
        /// <summary>
        /// Screen's URL
        /// </summary>
        public string URL { get; set; }
    }
}
