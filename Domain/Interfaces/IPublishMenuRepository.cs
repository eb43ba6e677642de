/*
 * Declares publish menu storage for a company: inserts, updates, lookups by id, key, profile or
 * presentation, and synchronous copy and template queries.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IPublishMenuRepository
    {
        Task<PublishMenu> Add(int companyId, PublishMenu publishMenu);
        /// <summary>
        /// A second insert path with the same signature as Add.
        /// </summary>
        Task<PublishMenu> AddByTemplate(int companyId, PublishMenu publishMenu);
        Task<PublishMenu> Update(int companyId, PublishMenu publishMenu);
        /// <summary>
        /// This Update overload takes a list and returns a bool instead of a PublishMenu.
        /// </summary>
        Task<bool> Update(int companyId, List<PublishMenu> publishMenu);
        Task<PublishMenu> SelectForId(int companyId, int id);
        Task<PublishMenu> SelectForKey(int companyId, string key);
        Task<IEnumerable<PublishMenu>> SelectAll(int companyId);
        Task<IEnumerable<PublishMenu>> SelectForProfile(int companyId, int ProfileId);
        Task<IEnumerable<PublishMenu>> SelectByPresentationId(int companyId, int PresentationId);
        IEnumerable<PublishMenu> SelectToCopy(int companyId);
        PublishMenu SelectByTemplateId(int companyId, string templateId);
    }
}
