/*
 * Holds name and description criteria for filtering a dashboard grid.
 */
namespace Domain.DTO
{
    public class DashboardGridFilterDTO
    {
        public string DashboardName { get; set; }
        public string DashboardDescription { get; set; }
    }
}
