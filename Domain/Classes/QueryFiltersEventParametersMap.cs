namespace Domain.Classes
{
    /// <summary>
    /// Maps one query filter to one event parameter for track events.
    /// </summary>
    public class QueryFiltersEventParametersMap : Entity
    {
        /// <summary>
        /// List of Event Parameters.
        /// </summary>
        public EventParameter EventParameter { get; set; }

        /// <summary>
        /// List of Query Filters.
        /// </summary>
        public Filter QueryFilter { get; set; }
    }
}
