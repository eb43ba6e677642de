using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// Chart settings: chart code, grouping fields, value field, and the display flags for axes,
    /// labels, legend, gradient and grid.
    /// </summary>
    public class PresentationChart : Entity
    {
        /// <summary>
        /// Type of the chart
        /// </summary>
        public string ChartCode { get; set; }
        /// <summary>
        /// Type of the chart's display
        /// </summary>
        public string ResultsType { get; set; }
        /// <summary>
        /// Indicate the grouper fields
        /// </summary>
        public List<PresentationChartGrouperFields> GrouperFields { get; set; }
        /// <summary>
        /// Indicate the values field
        /// </summary>
        public string ValueField { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the x axis
        /// </summary>
        public bool IsShowXAxis { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the y axis
        /// </summary>
        public bool IsShowYAxis { get; set; }
        /// <summary>
        /// Indicates whether the chart should apply gradient
        /// </summary>
        public bool IsShowGradient { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the legend
        /// </summary>
        public bool IsShowLegend { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the x axis label
        /// </summary>
        public bool IsShowXAxisLabel { get; set; }
        /// <summary>
        /// X axis label name
        /// </summary>

        public string XAxisLabel { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the y axis label
        /// </summary>
        public bool IsShowYAxisLabel { get; set; }
        /// <summary>
        /// Y axis label name
        /// </summary>
        public string YAxisLabel { get; set; }
        /// <summary>
        /// Chart's color scheme name
        /// </summary>
        public string ColorSchemeName { get; set; }
        /// <summary>
        /// Indicates whether the chart is a timeline
        /// </summary>
        public bool IsTimeline { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the labels
        /// </summary>
        public bool IsShowLabels { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the datalabels
        /// </summary>
        public bool IsShowDataLabels { get; set; }
        /// <summary>
        /// Indicates whether the chart should display the grid line
        /// </summary>
        public bool IsShowGridLines { get; set; }
    }
}
