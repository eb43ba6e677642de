/*
 * Declares presentation storage for a company: async insert, update, delete and lookups, plus
 * synchronous grid, goal, copy and template queries that return DTOs or entities.
 */
using Domain.Classes;
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface IPresentationRepository
    {
        Task<Presentation> Add(int companyId, Presentation presentation);
        Task<Presentation> Update(int companyId, Presentation presentation);
        Task<bool> Delete(int companyId, int id);
        Task<Presentation> SelectForId(int companyId, int id);
        Task<IEnumerable<Presentation>> SelectAll(int companyId);
        /// <summary>
        /// Returns PresentationWithExternalDependencyDTO rows rather than Presentation entities,
        /// selected by the given filter.
        /// </summary>
        IEnumerable<PresentationWithExternalDependencyDTO> SelectGrid(int companyId, PresentationGridFilterDTO filter);
        /// <summary>
        /// Returns the same DTO type as SelectGrid, for a single id.
        /// </summary>
        PresentationWithExternalDependencyDTO SelectPresentationForId(int companyId, int id);
        IEnumerable<PresentationForGoalsChartDTO> SelectForGoals(int companyId);
        IEnumerable<Presentation> SelectToCopy(int companyId);
        Presentation SelectByTemplateId(int companyId, string templateId);
        Task<IEnumerable<Presentation>> SelectForQueryId(int companyId, int queryId);
    }
}
