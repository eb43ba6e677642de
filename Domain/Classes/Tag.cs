namespace Domain.Classes
{
    /// <summary>
    /// A tag used on presentations, goals and queries.
    /// </summary>
    public class Tag : Entity
    {
        /// <summary>
        /// Description of DashboardTag.
        /// </summary>
        public string Description { get; set; }
    }
}
