/*
 * Declares a synchronous call returning filter groups for one slideshow, with the same DTO type as
 * IDashboardServices.
 */
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface ISlideshowServices
    {
        List<DashboardFiltersGroupDTO> GetFilters(int companyId, int id);
    }
}
