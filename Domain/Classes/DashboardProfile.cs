namespace Domain.Classes
{
    /// <summary>
    /// Grants one profile access to a dashboard.
    /// </summary>
    public class DashboardProfile : Entity
    {
        /// <summary>
        /// Profile that will be have access to the dashboard
        /// </summary>
        public Profile Profile { get; set; }
    }
}
