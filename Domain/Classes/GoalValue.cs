namespace Domain.Classes
{
    /// <summary>
    /// A goal value for one series value of the presentation's query.
    /// </summary>
    public class GoalValue : Entity
    {
        /// <summary>
        /// Contains the value of a series (column) from the query associated with the goal's presentation
        /// </summary>
        public string SeriesValue { get; set; }

        /// <summary>
        /// Value of the goal validity period
        /// </summary>
        public decimal Value { get; set; }
    }
}
