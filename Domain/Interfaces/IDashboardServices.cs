/*
 * Declares a synchronous call that returns the filter groups for one dashboard id within a
 * company.
 */
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface IDashboardServices
    {
        List<DashboardFiltersGroupDTO> GetFilters(int companyId, int id);
    }
}
