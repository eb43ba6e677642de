namespace Domain.Classes
{
    /// <summary>
    /// One grouping field of a chart.
    /// </summary>
    public class PresentationChartGrouperFields : Entity
    {
        /// <summary>
        /// Chart's grouper field
        /// </summary>
        public string GrouperField { get; set; }
    }
}
