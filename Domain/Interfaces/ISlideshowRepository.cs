/*
 * Declares slideshow storage for a company: insert, update, delete, lookups by id or profile, and
 * synchronous copy, template and filter queries.
 */
using Domain.Classes;
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface ISlideshowRepository
    {
        Task<Slideshow> Add(int companyId, Slideshow slideshow);
        Task<Slideshow> Update(int companyId, Slideshow slideshow);
        Task<bool> Delete(int companyId, int id);
        Task<Slideshow> SelectForId(int companyId, int id);
        Task<IEnumerable<Slideshow>> SelectAll(int companyId);
        Task<IEnumerable<Slideshow>> SelectByProfile(int companyId,int profileId);
        IEnumerable<Slideshow> SelectToCopy(int companyId);
        Slideshow SelectByTemplateId(int companyId, string templateId);
        /// <summary>
        /// Returns filter and dashboard DTO pairs for one slideshow, as IDashboardRepository does
        /// with filters and presentations for a dashboard.
        /// </summary>
        IEnumerable<FilterAndDashboardDTO> SelectSlideshowFilters(int companyId, int slideshowId);
    }
}
