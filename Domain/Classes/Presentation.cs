using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A TABLE, CHART or GOAL display over a query; TableJson is used for tables and Chart for
    /// charts.
    /// </summary>
    public class Presentation : Entity
    {
        /// <summary>
        /// Presentation's name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Presentation's description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Presentation's company
        /// </summary>
        public Company Company { get; set; }
        /// <summary>
        /// Presentation's data source
        /// </summary>
        public DataSource DataSource { get; set; }
        /// <summary>
        /// Presentation's query
        /// </summary>
        public Query Query { get; set; }
        /// <summary>
        /// Presentation's type => Ex: TABLE, CHART or GOAL
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// TABLE RELATED => Presentation's json data to be able to generate the table display
        /// </summary>
        public string TableJson { get; set; }
        /// <summary>
        /// CHART RELATED => Presentation's chart type
        /// </summary>
        public PresentationChart Chart { get; set; }
        /// <summary>
        /// List of Tags
        /// </summary>
        public List<PresentationTag> Tags { get; set; }

        /// <summary>
        /// Id of template
        /// </summary>
        public string TemplateId { get; set; }
    }
}
