/*
 * Creates companies, updates them and changes their status, reporting failures through the
 * inherited notifier rather than by exceptions. Add validates the company and rejects a duplicate
 * Cnpj. It then saves the company before it copies the default themes, adds a base data source
 * when a connection string is set, and creates the admin profile. Those later steps all use
 * company.Id, so they come after the save. Update and UpdateStatus first check that the company
 * exists, and UpdateStatus also refuses to change the caller's own company.
 */
using Domain.Classes;
using Domain.Interfaces;
using Domain.Validation;
using System.Linq;
using System.Threading.Tasks;
using Util;

namespace Domain.Services
{
    public class CompanyServices : BaseService, ICompanyServices
    {
        private readonly ICompanyRepository _companyRepository;
        private readonly IUserRepository _userRepository;
        private readonly IThemeRepository _themeRepository;
        private readonly IProfileRepository profileRepository;
        private readonly IDataSourceRepository dataSourceRepository;

        public CompanyServices(
            ICompanyRepository companyRepository,
            IUserRepository userRepository,
            IThemeRepository themeRepository,
            INotifier notifier,
            IProfileRepository profileRepository,
            IDataSourceRepository dataSourceRepository
        ) : base(notifier)
        {
            _companyRepository = companyRepository;
            _userRepository = userRepository;
            _themeRepository = themeRepository;
            this.profileRepository = profileRepository;
            this.dataSourceRepository = dataSourceRepository;
        }

        /// <summary>
        /// Returns the same company object whether or not it was saved, so callers can only learn
        /// of a validation or duplicate failure from the notifier.
        /// </summary>
        public async Task<Company> Add(Company company, int language, bool isAdvancedBuilder = false)
        {
            if (!PerfomValidation(new CompanyValidation(), company))
                return company;
            // Cnpj must be unique: any existing company with the same value stops the insert
            // before anything is written.
            if (_companyRepository.Search(c => c.Cnpj == company.Cnpj).Result.Any())
            {
                Notify(TranslateMessages.Translate("Empresa ja cadastrada", language));
                return company;
            }

            var themes = _themeRepository.SelectDefault().Result;

            // SmtpEmail is overwritten after validation, so the email rule in CompanyValidation
            // checked the value the caller sent, not this one.
            company.SmtpEmail = "noreply@mail.example";

            await _companyRepository.Add(company);

            if (themes != null)
            {
                foreach (var theme in themes)
                {
                    // Each default theme is reattached to the new company and its Id reset to 0,
                    // so it is added as a new record owned by this company.
                    theme.Company = company;
                    theme.Id = 0;
                    await _themeRepository.Add(theme, company.Id);
                }
            }

            //Salva requisito mínimo de uma fonte de dados para uma empresa
            if (!string.IsNullOrEmpty(company.ConnectionString))
            {

                // Only a company created with a connection string gets this base data source,
                // which reuses that same string. The provider is referenced by Id only.
                var baseDataSource = new DataSource
                {
                    Name = "Fenleto Wms",
                    Company = company,
                    Provider = new Provider
                    {
                        Id = 1
                    },
                    ProviderWmsFenleto = true,
                    ConnectionString = company.ConnectionString
                };
                await dataSourceRepository.Add(company.Id, baseDataSource);
            }
            //Salva requisito mínimo do perfil administrador para uma empresa
            await profileRepository.CreateAdminProfile(company.Id, isAdvancedBuilder);

            return company;
        }

        public async Task Update(Company company, int language)
        {

            if (!PerfomValidation(new CompanyValidation(), company))
                return;

            if (!_companyRepository.Search(c => c.Id == company.Id).Result.Any())
            {
                Notify(TranslateMessages.Translate("Empresa_nao_localizada", language));
                return;
            }

            await _companyRepository.Update(company);
        }

        public async Task UpdateStatus(bool status, int companyId, int language, string username)
        {


            // Unlike Update, no validation runs here: only existence and the caller's own company
            // are checked.
            if (!_companyRepository.Search(c => c.Id == companyId).Result.Any())
            {
                Notify(TranslateMessages.Translate("Empresa_nao_localizado", language));
                return;
            }

            // A user cannot change the status of their own company. For example, a user of company
            // 5 calling with companyId 5 gets a notification and nothing is saved.
            if (_userRepository.SelectForUserName(username).Result.Company.Id == companyId)
            {
                Notify(TranslateMessages.Translate("Erro_Inativar_Empresa_do_Usuario", language));
                return;
            }

            // The company is reloaded and only its status is changed through ChangeStatus before
            // saving.
            var company = await _companyRepository.SelectForId(companyId);
            company.ChangeStatus(status);
            await _companyRepository.Update(company);
        }

    }

}
