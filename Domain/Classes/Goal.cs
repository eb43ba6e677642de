using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A company goal tied to a presentation, with values per validity period, per series and tags.
    /// </summary>
    public class Goal : Entity
    {
        /// <summary>
        /// Goal's company.
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Goals's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Goal's description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Presentation associated with the goal.
        /// </summary>
        public Presentation Presentation { get; set; }

        /// <summary>
        /// List of goal values.
        /// </summary>
        public IList<GoalValidityPeriodValue> ValidityPeriodValues { get; set; }

        /// <summary>
        /// List of goal values per series from a presentation.
        /// </summary>
        public IList<GoalValue> GoalValues { get; set; }

        /// <summary>
        /// List of tags.
        /// </summary>
        public IList<GoalTag> Tags { get; set; }
    }
}
