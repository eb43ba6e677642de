namespace Domain.Classes
{
    /// <summary>
    /// Attaches one tag to a goal.
    /// </summary>
    public class GoalTag : Entity
    {
        /// <summary>
        /// A tag where presentation will belong.
        /// </summary>
        public Tag Tag { get; set; }
    }
}
