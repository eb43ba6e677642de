namespace Domain.Classes
{
    /// <summary>
    /// Per-company limits on query processing cost and the percentage at which a warning is raised.
    /// </summary>
    public class AICompanyExtension : Entity
    {
        /// <summary>
        /// Limit of the query processing cost for the company.
        /// </summary>
        public int QueryProcessingCostLimit { get; set; }

        /// <summary>
        /// Percentage of the cost limit at which a warning is given.
        /// </summary>
        public int QueryCostWarningPercentage { get; set; }
    }
}
