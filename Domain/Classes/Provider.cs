namespace Domain.Classes
{
    /// <summary>
    /// A data source provider type.
    /// </summary>
    public class Provider : Entity
    {
        /// <summary>
        /// Name of the provider
        /// </summary>
        public string Description { get; set; }
    }
}
