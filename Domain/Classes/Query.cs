using System;
using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A company's raw SQL query over a data source, with filters, tags, result fields and cost
    /// tracking against the company's AI cost limit.
    /// </summary>
    public class Query : Entity
    {
        /// <summary>
        /// Query Company
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Queries' name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Queries' description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Query creation datetime
        /// </summary>
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// last changed date
        /// </summary>
        public DateTime LastUpdateDate { get; set; }
        /// <summary>
        /// query dataSource
        /// </summary>
        public DataSource DataSource { get; set; }
        /// <summary>
        /// Raw SQL Query Strings
        /// </summary>
        public string SqlQuery { get; set; }
        /// <summary>
        /// List of filters
        /// </summary>
        public List<Filter> Filters { get; set; }
        /// <summary>
        /// List of tags
        /// </summary>
        public List<Tag> Tags { get; set; }
        /// <summary>
        /// User who created the query.
        /// </summary>
        public User CreationAuthorUser { get; set; }
        /// <summary>
        /// Indicates the cost of processing the query.
        /// </summary>
        public int ProcessingCost { get; set; }
        /// <summary>
        /// Indicates if the query is active for the company, if not it is archived.
        /// </summary>
        public bool IsActive { get; set; }
        /// <summary>
        /// Indicates if the query's processing cost limit was exceeded by the last execution.
        /// </summary>
        public bool IsProcessingCostLimitExceeded { get; set; }
        /// <summary>
        /// Set when the last run reached the company's warning percentage of the cost limit.
        /// </summary>
        public bool HasProcessingCostLimitWarning { get; set; }
        /// <summary>
        /// Last updated user.
        /// </summary>
        public User LastUpdateAuthorUser { get; set; }
        /// <summary>
        /// Id of template
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// Result schema of the query execution, containing the list of fields.
        /// </summary>
        public List<QueryFields> Fields { get; set; }
    }
}
