/*
 * Declares data source lookups, inserts and updates, each taking the company id as its first
 * argument.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IDataSourceRepository
    {       
        Task<DataSource> SelectForId(int companyId, int id);
        Task<IEnumerable<DataSource>> SelectAll(int companyId);
        Task<DataSource> Update(int companyId, DataSource dataSource);
        Task<DataSource> Add(int companyId, DataSource dataSource);
        /// <summary>
        /// Unlike the other members, this lookup is synchronous and returns a single DataSource.
        /// </summary>
        DataSource SelectFirstFenletoWmsProvider(int companyId);
    }
}
