/*
 * Declares asynchronous company operations that add, update and switch status, each taking a
 * language id.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ICompanyServices
    {
        /// <summary>
        /// isAdvancedBuilder is optional and defaults to false when a caller leaves it out.
        /// </summary>
        Task<Company> Add(Company company, int language, bool isAdvancedBuilder = false);
        Task Update(Company company, int language);
        Task UpdateStatus(bool status, int companyId, int language, string username);
    }
}
