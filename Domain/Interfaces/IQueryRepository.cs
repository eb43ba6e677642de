/*
 * Declares query storage for a company: insert, update, delete, lookups, filtered lists, lists by
 * data source, a query's filters, and synchronous copy and template lookups.
 */
using Domain.Classes;
using Domain.DTO;

namespace Domain.Interfaces
{
    public interface IQueryRepository
    {
        Task<Query> SelectForId(int companyId, int id);
        Task<Query> Update(int companyId, Query query);
        Task<Query> Add(int companyId, Query query);
        /// <summary>
        /// Delete also takes laguageId, which no other member of this interface takes.
        /// </summary>
        Task<bool> Delete(int companyId, int id, int laguageId);
        Task<IEnumerable<Query>> SelectAll(int companyId);
        Task<IEnumerable<QueryUsersDTO>> SelectForUserCreateCombo(int companyId);       
        Task<IEnumerable<Query>> SelectWithFilter(int companyId, QueryGridFilterDomainDTO filter);
        Task<IEnumerable<Query>> SelectByDataSource(int companyId, int dataSourceId);
        Task<IEnumerable<Query>> SelectByDataSourceDefaultValues(int companyId, int dataSourceId);
        Task<IEnumerable<Filter>> SelectFilters(int companyId, int queryId);
        /// <summary>
        /// The only member with no company id; it returns the queries whose processing cost is to
        /// be updated.
        /// </summary>
        Task<IEnumerable<Query>> SelectQueryToUpdateProcessingCost();
        IEnumerable<Query> SelectActiveToCopy(int companyId);
        Query SelectByTemplateId(int companyId, string templateId);
    }
}
