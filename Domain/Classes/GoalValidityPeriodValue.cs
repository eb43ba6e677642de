using System;

namespace Domain.Classes
{
    /// <summary>
    /// A goal value that applies from StartDate to EndDate.
    /// </summary>
    public class GoalValidityPeriodValue : Entity
    {
        /// <summary>
        /// Start date of a goal validity period.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// End date of a goal validity period.
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// Value of the goal validity period
        /// </summary>
        public decimal Value { get; set; }
    }
}
