/*
 * Tests copying a template company's queries, presentations, dashboards and slideshows into
 * another company, and grouping the filters of a dashboard and a slideshow. AddContent builds the
 * same content for any company through the registered repositories. It makes two queries with the
 * same two filters but on different data sources, one presentation per query, a dashboard holding
 * both presentations, and a slideshow of that dashboard. The copy test runs the copy twice and
 * checks that one set exists in the target. The filter test checks the groups that the two
 * services return for that content.
 */
using BackEnd.Tests.Database;
using Cryptography;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Microsoft.Extensions.DependencyInjection;

namespace BackEnd.Tests.Services
{
    // Jobs 7 and 8: copying a template company's content, and the filter groups of a dashboard and a
    // slideshow, through the start's registration. The content is built with the registered repositories.
    [Collection("Database")]
    public class TemplateAndFilterServicesTests : DatabaseTest
    {
        public TemplateAndFilterServicesTests()
        {
            RunStart();
        }

        private T Get<T>() => Services.CreateScope().ServiceProvider.GetRequiredService<T>();

        /// <summary>
        /// Added through ICompanyServices rather than a repository. AddContent then finds the
        /// company's WMS data source right away, so adding the company creates that data source.
        /// </summary>
        private async Task<int> AddCompany(string name, string cnpj, bool template)
        {
            var company = new Company(name, cnpj, "Data Source=wms.db", true, "127.0.0.1", "reports@acme.example", null, 587, true, false) { IsTemplateRepositoryCompany = template };
            return (await Get<ICompanyServices>().Add(company, 1)).Id;
        }

        /// <summary>
        /// Each label is both the parameter and, without its ":", the column. For (":region",
        /// ":customer") the query reads "... where region = :region and customer = :customer".
        /// </summary>
        private async Task<Query> AddQuery(int companyId, int dataSourceId, string name, params (string label, string type)[] filters)
        {
            var query = new Query
            {
                Name = name,
                SqlQuery = "select region, customer, amount from orders where " + string.Join(" and ", filters.Select(f => f.label.TrimStart(':') + " = " + f.label)),
                DataSource = new DataSource { Id = dataSourceId },
                Filters = filters.Select(f => new Filter { Label = f.label, Alias = f.label.TrimStart(':'), DataType = f.type, DefaultValue = "x" }).ToList(),
                Tags = new List<Tag>()
            };
            return await Get<IQueryRepository>().Add(companyId, query);
        }

        private async Task<Presentation> AddPresentation(int companyId, Query query, string name) =>
            await Get<IPresentationRepository>().Add(companyId, new Presentation { Name = name, Description = name + " table", Type = "table", Query = new Query { Id = query.Id }, DataSource = new DataSource { Id = query.DataSource.Id } });

        private async Task<(Dashboard dashboard, Slideshow slideshow, Presentation[] presentations, int otherDataSource)> AddContent(int companyId)
        {
            int wms = Get<IDataSourceRepository>().SelectFirstFenletoWmsProvider(companyId).Id;
            // A second data source of provider 2, so the two queries differ in data source and
            // SUBSELECT filters split into separate groups.
            int other = (await Get<IDataSourceRepository>().Add(companyId, new DataSource { Name = "Sales", Provider = new Provider { Id = 2 }, ConnectionString = CryptoAndDecrypto.Encrypt("Server=127.0.0.1") })).Id;
            var byRegion = await AddPresentation(companyId, await AddQuery(companyId, wms, "Orders", (":region", "string"), (":customer", "SUBSELECT")), "Orders");
            var byCustomer = await AddPresentation(companyId, await AddQuery(companyId, other, "Sales", (":region", "string"), (":customer", "SUBSELECT")), "Sales");
            var dashboard = await Get<IDashboardRepository>().Add(companyId, new Dashboard
            {
                Name = "Overview",
                Description = "Orders and sales",
                Presentations = new[] { byRegion, byCustomer }.Select((p, i) => new DashboardPresentation { Presentation = new Presentation { Id = p.Id }, Cols = 2, Rows = 2, X = 2 * i }).ToList()
            });
            var slideshow = await Get<ISlideshowRepository>().Add(companyId, new Slideshow
            {
                Nome = "Lobby",
                Description = "Lobby screen",
                TimeBetweenSlidesInSeconds = 30,
                Dashboards = new List<SlideshowDashboard> { new SlideshowDashboard { SlideshowSequency = 1, Dashboard = new Dashboard { Id = dashboard.Id } } }
            });
            // The id of the second data source is returned because the filter test expects it in
            // one group.
            return (dashboard, slideshow, new[] { byRegion, byCustomer }, other);
        }

        [Fact]
        public async Task CopyDataToNewCompanyCopiesQueriesPresentationsDashboardsAndSlideshowsOnce()
        {
            int template = await AddCompany("Template", "00000000000191", true);
            await AddContent(template);
            int target = await AddCompany("Acme", "11222333000181", false);
            int targetWms = Get<IDataSourceRepository>().SelectFirstFenletoWmsProvider(target).Id;
            var copy = new CopyTemplateDTO { CompanyIdCopyFrom = template, CompanyIdCopyTo = target, CopyPresentationToNewCompany = true, CopyDashboardToNewCompany = true, CopySlideshowToNewCompany = true };

            Assert.True(await Get<ICopyTemplateServices>().CopyDataToNewCompany(copy));
            // Run a second time on purpose. The single rows asserted below show that the second
            // copy adds nothing.
            Assert.True(await Get<ICopyTemplateServices>().CopyDataToNewCompany(copy));

            var queries = Get<IQueryRepository>().SelectActiveToCopy(target).OrderBy(q => q.Name).ToList();
            Assert.Equal(new[] { "Orders", "Sales" }, queries.Select(q => q.Name));
            // The template's Sales query used the second data source, yet every copy points at the
            // target's WMS data source.
            Assert.All(queries, q => Assert.Equal(targetWms, q.DataSource.Id));
            Assert.Equal(Get<IQueryRepository>().SelectActiveToCopy(template).Select(q => q.TemplateId).Order(), queries.Select(q => q.TemplateId).Order());
            var presentations = Get<IPresentationRepository>().SelectToCopy(target).OrderBy(p => p.Name).ToList();
            // Both lists are ordered by name, Orders then Sales, so each presentation lines up
            // with its query.
            Assert.Equal(queries.Select(q => q.Id), presentations.Select(p => p.Query.Id));
            var dashboard = Assert.Single(Get<IDashboardRepository>().SelectToCopy(target));
            Assert.Equal(presentations.Select(p => p.Id), dashboard.Presentations.Select(p => p.Presentation.Id).Order());
            var slideshow = Assert.Single(Get<ISlideshowRepository>().SelectToCopy(target));
            Assert.Equal(dashboard.Id, Assert.Single(slideshow.Dashboards).Dashboard.Id);

            // Copying from a company that is not a template throws. ThrowsAsync demands exactly
            // Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => Get<ICopyTemplateServices>().CopyDataToNewCompany(new CopyTemplateDTO { CompanyIdCopyFrom = target, CompanyIdCopyTo = template }));
        }

        [Fact]
        public async Task DashboardAndSlideshowFiltersGroupTheirPresentations()
        {
            int company = await AddCompany("Acme", "11222333000181", false);
            int wms = Get<IDataSourceRepository>().SelectFirstFenletoWmsProvider(company).Id;
            var (dashboard, slideshow, presentations, other) = await AddContent(company);

            // A plain filter is one group over both presentations; a SUBSELECT filter is one group per data source.
            string[] expected = { $":REGION string 0 {presentations[0].Id},{presentations[1].Id}", $":CUSTOMER SUBSELECT {wms} {presentations[0].Id}", $":CUSTOMER SUBSELECT {other} {presentations[1].Id}" };
            static IEnumerable<string> Groups(List<DashboardFiltersGroupDTO> groups) =>
                groups.Select(g => $"{g.Label} {g.DataType} {g.DataSourceId} {string.Join(",", g.Presentations.Select(p => p.Id).Order())}").Order();

            Assert.Equal(expected.Order(), Groups(Get<IDashboardServices>().GetFilters(company, dashboard.Id)));
            Assert.Equal(expected.Order(), Groups(Get<ISlideshowServices>().GetFilters(company, slideshow.Id)));
            // Asked under company 1, the other company's dashboard yields no groups.
            Assert.Empty(Get<IDashboardServices>().GetFilters(1, dashboard.Id));
        }
    }
}
