/*
 * Declares goal storage for a company: insert, update, delete, listing, and lookup by id or by
 * presentation.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IGoalRepository
    {
        /// <summary>
        /// Only Add takes a language id; Update, Delete and the lookups do not.
        /// </summary>
        Task<Goal> Add(int companyId, Goal goal, int languageId);
        Task<Goal> Update(int companyId, Goal goal);
        Task<IEnumerable<Goal>> SelectAll(int companyId);
        Task<Goal> SelectForId(int companyId, int id);
        Task<bool> Delete(int companyId, int goalId);
        Task<Goal> SelectForPresentation(int companyId, int PresentationId);
    }
}
