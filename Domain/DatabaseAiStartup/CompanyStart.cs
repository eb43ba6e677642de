/*
 * Creates one company named Administrator with IsAiSystemAdministrator set, stores it through
 * ICompanyRepository and returns the repository's result.
 */
using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds the company that administers the others.
    /// </summary>
    public class CompanyStart
    {
        private readonly ICompanyRepository companyRepository;

        public CompanyStart(ICompanyRepository companyRepository)
        {
            this.companyRepository = companyRepository;
        }

        public async Task<Company> Create()
        {
            // The object initializer runs after the constructor, so the flag ends up true whatever
            // the ten constructor arguments set.
            var company = new Company("Administrator", "00000000000000", null, true, "localhost", "notifications@logistics-mail.example", null, 587, true, false)
            {
                IsAiSystemAdministrator = true
            };

            return await companyRepository.Add(company);
        }
    }
}
