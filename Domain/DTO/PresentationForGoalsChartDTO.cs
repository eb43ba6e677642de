/*
 * Flat view of a presentation for goal charts: its own fields, a nested data source summary, the
 * query name and status, the chart code, and goal and external-dependency flags.
 */
namespace Domain.DTO
{
    public class PresentationForGoalsChartDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public DataSourceGoalsDTO DataSource { get; set; }
        public string QueryName { get; set; }
        public string QueryDescription { get; set; }
        public bool IsActiveQueryStatus { get; set; }
        public string ChartCode { get; set; }
        public bool HasExternalDependency { get; set; }
        public string GoalType { get; set; }
        public bool HasGoal { get; set; }
    }
}
