/*
 * Copies the content of a template company into another company: queries always, then optionally
 * presentations, dashboards, publish menus, slideshows and notifications. CopyDataToNewCompany
 * checks the parameters and picks the target data source. It then runs the copies in a fixed
 * order, because later items find, by TemplateId, the target copies made by earlier steps. Each
 * step skips any item whose TemplateId already exists in the target, so a repeated run adds only
 * what is missing. Copies are made by changing the loaded source objects: Ids are reset to 0 and
 * the company and links swapped before each Add.
 */
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using System.Threading.Tasks;

namespace Domain.Services
{
    public class CopyTemplateServices : ICopyTemplateServices
    {
        protected readonly IQueryRepository _queryRepository;
        protected readonly IDataSourceRepository _dataSourceRepository;
        protected readonly IPresentationRepository _presentationRepository;
        protected readonly IDashboardRepository _dashboardRepository;
        protected readonly IPublishMenuRepository _publishMenuRepository;
        protected readonly ISlideshowRepository _slideshowRepository;
        protected readonly INotificationsRepository _notificationsRepository;
        protected readonly ICompanyRepository _companyRepository;

        public CopyTemplateServices
            (
                IQueryRepository queryRepository,
                IDataSourceRepository dataSourceRepository,
                IPresentationRepository presentationRepository,
                IDashboardRepository dashboardRepository,
                INotificationsRepository notificationsRepository,
                ISlideshowRepository slideshowRepository,
                IPublishMenuRepository publishMenuRepository,
                ICompanyRepository companyRepository
             )
        {
            _queryRepository = queryRepository;
            _dataSourceRepository = dataSourceRepository;
            _presentationRepository = presentationRepository;
            _dashboardRepository = dashboardRepository;
            _notificationsRepository = notificationsRepository;
            _publishMenuRepository = publishMenuRepository;
            _slideshowRepository = slideshowRepository;
            _companyRepository = companyRepository;
        }


        /// <summary>
        /// Errors are thrown as exceptions, not sent to a notifier. The method returns true
        /// whenever it runs to the end.
        /// </summary>
        public async Task<bool> CopyDataToNewCompany(CopyTemplateDTO dtoToTransferData)
        {
            await CheckCopyParam(dtoToTransferData);

            var dataSourceCompany = await GetDataSourceCompany(dtoToTransferData);

            // Queries are copied first because presentations and notifications are relinked to the
            // target's query copies by TemplateId.
            await CopyQueryToNewCompany(dtoToTransferData.CompanyIdCopyFrom, dtoToTransferData.CompanyIdCopyTo, dataSourceCompany);

            if (dtoToTransferData.CopyPresentationToNewCompany)
                await CopyPresentationToNewCompany(dtoToTransferData.CompanyIdCopyFrom, dtoToTransferData.CompanyIdCopyTo, dataSourceCompany);

            // Dashboards and publish menus look up presentation copies, which is why
            // CheckCopyParam rejects a request for them without presentations.
            if (dtoToTransferData.CopyDashboardToNewCompany)
                await CopyDashboardToNewCompany(dtoToTransferData.CompanyIdCopyFrom, dtoToTransferData.CompanyIdCopyTo);

            if (dtoToTransferData.CopyPublishMenuToNewCompany)
                await CopyPublishMenuToNewCompany(dtoToTransferData.CompanyIdCopyFrom, dtoToTransferData.CompanyIdCopyTo);

            // No check requires dashboards to be copied along with slideshows, so the dashboard
            // lookups inside may find nothing in the target.
            if (dtoToTransferData.CopySlideshowToNewCompany)
                await CopySlideshowToNewCompany(dtoToTransferData.CompanyIdCopyFrom, dtoToTransferData.CompanyIdCopyTo);

            if (dtoToTransferData.CopyNotificationToNewCompany)
                await CopyNotificationsToNewCompany(dtoToTransferData.CompanyIdCopyFrom, dtoToTransferData.CompanyIdCopyTo);

            return true;
        }

        /// <summary>
        /// Checks run in order and the first failure throws. Both Ids must be non-zero and
        /// different, the source must exist and be a template company, and the target must exist.
        /// Presentations must be requested whenever dashboards or publish menus are. For example,
        /// From 3 and To 3 fails on the same-company check before any repository lookup.
        /// </summary>
        private async Task CheckCopyParam(CopyTemplateDTO dtoToTransferData)
        {
            if (dtoToTransferData.CompanyIdCopyFrom == 0)
                throw new System.Exception("Empresa Modelo deve ser informada");

            if (dtoToTransferData.CompanyIdCopyTo == 0)
                throw new System.Exception("Empresa destino deve ser informada");

            if (dtoToTransferData.CompanyIdCopyFrom == dtoToTransferData.CompanyIdCopyTo)
                throw new System.Exception("Empresa de origem e destino não podem ser a mesma");

            var templateCompany = await _companyRepository.SelectForId(dtoToTransferData.CompanyIdCopyFrom);

            if (templateCompany == null)
                throw new System.Exception("Empresa Modelo não encontrada");

            if (!templateCompany.IsTemplateRepositoryCompany)
                throw new System.Exception("Empresa de origem não é uma empresa modelo");

            var companyTo = await _companyRepository.SelectForId(dtoToTransferData.CompanyIdCopyTo);

            if (companyTo == null)
                throw new System.Exception("Empresa destino não encontrada");

            if (dtoToTransferData.CopyDashboardToNewCompany && !dtoToTransferData.CopyPresentationToNewCompany)
                throw new System.Exception("Para copiar os Dashboards, é obrigatório que as apresentações também sejam copiadas");

             if (dtoToTransferData.CopyPublishMenuToNewCompany && !dtoToTransferData.CopyPresentationToNewCompany)
                throw new System.Exception("Para copiar as Publicações, é obrigatório que as apresentações também sejam copiadas");
            
        }

        /// <summary>
        /// A positive DataSourceId selects that data source within the target company. Zero or less
        /// falls back to the repository's first provider-flagged source for the target. Either way,
        /// a missing source throws, because every copied query and presentation is bound to it.
        /// </summary>
        private async Task<DataSource> GetDataSourceCompany(CopyTemplateDTO dtoToTransferData)
        {
            DataSource dataSourceCompany;


            //Se datasource foi informado
            if (dtoToTransferData.DataSourceId > 0)
                dataSourceCompany = await _dataSourceRepository.SelectForId(dtoToTransferData.CompanyIdCopyTo, dtoToTransferData.DataSourceId);
            else
                dataSourceCompany = _dataSourceRepository.SelectFirstFenletoWmsProvider(dtoToTransferData.CompanyIdCopyTo); //Pega fonte de wms fenleto mais velha que vai ter o mesmo nome sempre.




            if (dataSourceCompany == null)
                throw new System.Exception("Não foi encontrado fonte de dados do Wms Fenleto para a empresa indicada");

            return dataSourceCompany;
        }



        /// <summary>
        /// Only active source queries are loaded, and each one already present in the target by
        /// TemplateId is left alone.
        /// </summary>
        private async Task CopyQueryToNewCompany(int companyCopyFrom, int companyCopyTo, DataSource dataSource)
        {
            var listaQueries = _queryRepository.SelectActiveToCopy(companyCopyFrom);

            foreach (var query in listaQueries)
            {
                if (_queryRepository.SelectByTemplateId(companyCopyTo, query.TemplateId) == null)
                {
                    query.Company = new Company { Id = companyCopyTo };
                    query.DataSource = dataSource;
                    // TemplateId is kept unchanged, since it is the key later steps use to find
                    // this copy in the target. Only the Id of the query and those of its fields,
                    // filters and tags are zeroed, and ?. skips null collections.
                    query.Id = 0;
                    query.Fields?.ForEach(c => { c.Id = 0; });
                    query.Filters?.ForEach(c => { c.Id = 0; });
                    query.Tags?.ForEach(x => { x.Id = 0; }); ;

                    await _queryRepository.Add(companyCopyTo, query);
                }
            }
        }

        private async Task CopyPresentationToNewCompany(int companyCopyFrom, int companyCopyTo, DataSource dataSource)
        {
            var listPresentations = _presentationRepository.SelectToCopy(companyCopyFrom);
            foreach (var presentation in listPresentations)
            {
                if (_presentationRepository.SelectByTemplateId(companyCopyTo, presentation.TemplateId) == null)
                {
                    // This lookup needs CopyQueryToNewCompany to have run first. Whatever it
                    // returns is assigned as the presentation's query.
                    var query = _queryRepository.SelectByTemplateId(companyCopyTo, presentation.Query.TemplateId);

                    presentation.Company = new Company { Id = companyCopyTo };
                    presentation.Query = query;
                    presentation.DataSource = dataSource;
                    presentation.Id = 0;

                    // The chart and its grouper fields get Id 0 so they are stored as new rows
                    // along with the presentation.
                    if (presentation.Chart != null)
                    {
                        presentation.Chart.Id = 0;
                        presentation.Chart?.GrouperFields?.ForEach(g => { g.Id = 0; });
                    }


                    presentation.Tags?.ForEach(t => { t.Id = 0; });

                    await _presentationRepository.Add(companyCopyTo, presentation);
                }
            }
        }

        private async Task CopyDashboardToNewCompany(int companyCopyFrom, int companyCopyTo)
        {
            var listDashboard = _dashboardRepository.SelectToCopy(companyCopyFrom);

            foreach (var dashboard in listDashboard)
            {

                if (_dashboardRepository.SelectByTemplateId(companyCopyTo, dashboard.TemplateId) == null)
                {

                    // When Presentations is null, Count is null and i < null is false, so the loop
                    // is skipped. Otherwise each link row gets Id 0 and is repointed. For example,
                    // a link to the source presentation with TemplateId 12 now points to the
                    // target presentation with TemplateId 12.
                    for (int i = 0; i < dashboard.Presentations?.Count; i++)
                    {
                        var presentation = _presentationRepository.SelectByTemplateId(companyCopyTo, dashboard.Presentations[i].Presentation.TemplateId);

                        dashboard.Presentations[i].Id = 0;
                        dashboard.Presentations[i].Presentation = presentation;
                    }

                    dashboard.Company = new Company { Id = companyCopyTo };
                    dashboard.Id = 0;
                    // Profile entries are zeroed like the other child rows so they are added as
                    // new ones.
                    dashboard.Profiles?.ForEach(p => { p.Id = 0; });



                    await _dashboardRepository.Add(companyCopyTo, dashboard);
                }

            }
        }
        private async Task CopySlideshowToNewCompany(int companyCopyFrom, int companyCopyTo)
        {
            var listSlideshow = _slideshowRepository.SelectToCopy(companyCopyFrom);

            foreach (var slideshow in listSlideshow)
            {

                if (_slideshowRepository.SelectByTemplateId(companyCopyTo, slideshow.TemplateId) == null)
                {

                    // Same relinking as for dashboards: each slideshow-dashboard link gets Id 0
                    // and points to the target dashboard with the same TemplateId, and a null
                    // Dashboards list skips the loop.
                    for (int i = 0; i < slideshow.Dashboards?.Count; i++)
                    {
                        var dashboard = _dashboardRepository.SelectByTemplateId(companyCopyTo, slideshow.Dashboards[i].Dashboard.TemplateId);

                        slideshow.Dashboards[i].Id = 0;
                        slideshow.Dashboards[i].Dashboard = dashboard;
                    }

                    slideshow.Company = new Company { Id = companyCopyTo };
                    slideshow.Id = 0;
                    slideshow.Profiles?.ForEach(p => { p.Id = 0; });



                    await _slideshowRepository.Add(companyCopyTo, slideshow);
                }

            }
        }

        private async Task CopyPublishMenuToNewCompany(int companyCopyFrom, int companyCopyTo)
        {
            var listPublicationMenu = _publishMenuRepository.SelectToCopy(companyCopyFrom);
            // Reused across iterations, but every copied menu assigns it in one of the two
            // branches below before use, so this initial instance is never stored.
            var presentation = new Presentation();

            foreach (var publicationMenu in listPublicationMenu)
            {

                if (_publishMenuRepository.SelectByTemplateId(companyCopyTo, publicationMenu.TemplateId) == null)
                {

                    // A menu without a presentation is matched to the target presentation that has
                    // the menu's own TemplateId. Otherwise the linked presentation's TemplateId is
                    // used.
                    if(publicationMenu.Presentation == null)
                    {
                        presentation = _presentationRepository.SelectByTemplateId(companyCopyTo, publicationMenu.TemplateId);
                    }
                    else
                    {
                        presentation = _presentationRepository.SelectByTemplateId(companyCopyTo, publicationMenu.Presentation.TemplateId);
                    }

                    publicationMenu.Company = new Company { Id = companyCopyTo };
                    publicationMenu.Id = 0;
                    publicationMenu.Profiles?.ForEach(p => { p.Id = 0; });
                    publicationMenu.Presentation = presentation;
                    await _publishMenuRepository.AddByTemplate(companyCopyFrom, publicationMenu);
                }

            }
        }


        private async Task CopyNotificationsToNewCompany(int companyCopyFrom, int companyCopyTo)
        {
            var notifications = _notificationsRepository.SelectToCopy(companyCopyFrom);
            foreach (var item in notifications)
            {
                if (_notificationsRepository.SelectByTemplateId(companyCopyTo, item.TemplateId) == null)
                {
                    // Relinks to the target's query copy by TemplateId, which always exists by now
                    // because queries are copied first in every run.
                    var query = _queryRepository.SelectByTemplateId(companyCopyTo, item.Query.TemplateId);

                    item.Company = new Company { Id = companyCopyTo };
                    item.Id = 0;
                    // Every child collection of the notification is zeroed so Add stores new rows,
                    // and ?. skips any that are null.
                    item.WeekDays?.ForEach(x => { x.Id = 0; });
                    item.AddresseeEmails?.ForEach(x => { x.Id = 0; });
                    item.EventEntities?.ForEach(x => { x.Id = 0; });
                    item.QueryFiltersEventParametersMap?.ForEach(x => { x.Id = 0; });
                    item.Query = query;
                    // Author users are cleared so the copy carries no user taken from the source
                    // company.
                    item.CreationAuthorUser = null;
                    item.LastUpdateAuthorUser = null;
                    // A failed Add is only written to the console. The loop moves on to the next
                    // notification, and CopyDataToNewCompany still returns true.
                    try
                    {
                        await _notificationsRepository.Add(companyCopyTo, item, item.Language.Id);
                    }
                    catch (System.Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                    }
                }
            }
        }

    }

}
