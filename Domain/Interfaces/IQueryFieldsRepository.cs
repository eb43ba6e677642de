/*
 * Declares an asynchronous list of the QueryFields belonging to one query id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IQueryFieldsRepository
    {
        Task<IEnumerable<QueryFields>> SelectAllForQueryId(int queryId);
    }
}
