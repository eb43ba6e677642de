/*
 * Declares an asynchronous list of SlideshowDashboard entries for one dashboard id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ISlideshowDashboardRepository
    {
        Task<List<SlideshowDashboard>> SelectForDashboardId(int dashboardId);
    }
}
