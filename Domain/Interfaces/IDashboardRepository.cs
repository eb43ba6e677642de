/*
 * Declares dashboard storage operations, each taking a company id first. The insert, update,
 * delete, lookup and grid members return tasks, while the copy, template and filter lookups are
 * synchronous.
 */
using Domain.Classes;
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface IDashboardRepository
    {
        Task<Dashboard> SelectForId(int companyId, int id);
        Task<IEnumerable<Dashboard>> SelectAll(int companyId);
        Task<Dashboard> Update(int companyId, Dashboard dashboard);
        Task<Dashboard> Add(int companyId, Dashboard dashboard);
        Task<bool> Delete(int companyId, int id);
        /// <summary>
        /// ProfileId is passed along with the grid filter, so the profile takes part in selecting
        /// rows.
        /// </summary>
        Task<IEnumerable<Dashboard>> SelectGrid(int companyId, DashboardGridFilterDTO filter, int ProfileId);
        IEnumerable<Dashboard> SelectToCopy(int companyId);
        /// <summary>
        /// templateId is a string, unlike the int ids used by the other lookups here.
        /// </summary>
        Dashboard SelectByTemplateId(int companyId, string templateId);
        IEnumerable<FilterAndPresentationDTO> SelectPresentationFilters(int companyId, int dashboardId);
    }
}
