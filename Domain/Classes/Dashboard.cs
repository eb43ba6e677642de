using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A company dashboard made of placed presentations and visible to the listed profiles.
    /// </summary>
    public class Dashboard : Entity
    {
        /// <summary>
        /// Dashboard's company
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Dashboard's name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Dashboard's description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Id of template
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// List of profiles that have access to the dashboard.
        /// </summary>
        public List<DashboardProfile> Profiles { get; set; }

        /// <summary>
        /// List of presentations included in the board.
        /// </summary>
        public List<DashboardPresentation> Presentations { get; set; }
    }
}
