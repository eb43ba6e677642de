using Domain.Classes;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Domain.Interfaces
{
    /// <summary>
    /// Persistence for companies, including template and WMS-type lookups and token generation.
    /// </summary>
    public interface ICompanyRepository
    {
        Task<Company> Add(Company company);
        Task<Company> Update(Company company);
        List<Company> SelectActive();
        List<Company> SelectTemplate();
        List<Company> SelectAll();
        List<Company> SelectAllByWMSType(string typeWms);
        Task<Company> SelectForId(int id);
        /// <summary>
        /// A separate query that also loads the SMTP password, which SelectForId may leave out.
        /// </summary>
        Task<Company> SelectForIdWithSmtpPassword(int id);
        Task<IEnumerable<Company>> Search(Expression<System.Func<Company, bool>> predicate);
        Task<Company> GenerateToken(int companyId);

        /// <summary>
        /// Check if company is a repository company
        /// </summary>
        /// <param name="id">The company id</param>
        /// <returns>
        ///  True if the company is a repository company, otherwise false.
        /// </returns>
        bool CheckIfCompanyIsTemplateRepository(int id);
    }
}
