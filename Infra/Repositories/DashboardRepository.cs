/*
 * Creates, edits, removes and queries a company's dashboards along with their profile links and
 * presentation links. Every read filters on the company id, so a dashboard of another company is
 * treated as absent. Add and Update set entity states by hand on the dashboard and each link, and
 * give dashboards a GUID TemplateId when the company repository reports a template company. Update
 * and Delete first load the stored copy untracked through SelectForId. SelectPresentationFilters
 * skips the context and runs SQL through Dapper on its own Oracle connection, built from the
 * context's connection string.
 */
using Dapper;
using Devart.Data.Oracle;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Infra.Repositories
{
    public class DashboardRepository : IDashboardRepository
    {
        protected readonly ModelContext _context;
        /// <summary>
        /// Consulted only to decide whether a TemplateId is generated.
        /// </summary>
        protected readonly ICompanyRepository _companyRepository;
        protected readonly ISlideshowRepository _slideshowRepository;
        /// <summary>
        /// Used by Delete to find the slideshow rows that reference the dashboard.
        /// </summary>
        protected readonly ISlideshowDashboardRepository _slideshowDashboardRepository;

        public DashboardRepository(ModelContext context
                    , ICompanyRepository companyRepository
                    , ISlideshowRepository slideshowRepository
                    , ISlideshowDashboardRepository slideshowDashboardRepository)
        {
            _context = context;
            _companyRepository = companyRepository;
            _slideshowRepository = slideshowRepository;
            _slideshowDashboardRepository = slideshowDashboardRepository;
        }

        public async Task<Dashboard> Add(int companyId, Dashboard dashboard)
        {
            // The stub carries only the Id and serves to give the dashboard its company key.
            dashboard.Company = new Company { Id = companyId };
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId))
            {
                // A fresh GUID string becomes the value that SelectByTemplateId later looks up.
                dashboard.TemplateId = Guid.NewGuid().ToString();
            }

            // Setting State through Entry affects only that one entity, so each link is marked
            // Added on its own. A null Profiles or Presentations list is skipped by the
            // null-conditional call.
            _context.Entry(dashboard).State = EntityState.Added;
            dashboard.Profiles?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
            dashboard.Presentations?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });

            await _context.SaveChangesAsync();
            return dashboard;
        }
        public async Task<Dashboard> Update(int companyId, Dashboard dashboard)
        {
            dashboard.Company = new Company { Id = companyId };
            // The stored copy is read untracked; without one for this company null is returned.
            // Its links are marked Deleted and the incoming ones Added, so the saved links become
            // exactly the ones passed in.
            var dashboardOld = await SelectForId(companyId, dashboard.Id);            
            if (dashboardOld == null) { return null; }
            dashboardOld.Profiles?.ForEach(item => { _context.Entry(item).State = EntityState.Deleted; });
            dashboardOld.Presentations?.ForEach(item => { _context.Entry(item).State = EntityState.Deleted; });

            // The stored TemplateId always wins over the incoming one. A new GUID is made only for
            // a template company whose stored value is null or empty.
            dashboard.TemplateId = dashboardOld.TemplateId;
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId) && string.IsNullOrEmpty(dashboard.TemplateId))
            {
                dashboard.TemplateId = Guid.NewGuid().ToString();
            }

            // Modified marks every scalar property, so all columns are written from the incoming
            // object, not just changed ones.
            _context.Entry(dashboard).State = EntityState.Modified;
            dashboard.Profiles?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
            dashboard.Presentations?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });

            await _context.SaveChangesAsync();
            return dashboard;
        }
        public async Task<bool> Delete(int companyId, int id)
        {
            // Returns false without touching anything when the dashboard is not found for this
            // company.
            var dashboard = await SelectForId(companyId, id);
            if (dashboard == null) { return false; }
            // Slideshow link rows are read before the transaction starts.
            var slideshows = await _slideshowDashboardRepository.SelectForDashboardId(dashboard.Id);
            
            // The transaction ties the two saves together, so if the dashboard delete fails, the
            // link deletions are rolled back too.
            using var transaction = _context.Database.BeginTransaction();
            try
            {
                if(slideshows.Count > 0)
                {
                    foreach(var slideshow in slideshows)
                    {
                        _context.Remove(slideshow);
                    }
                }

                // The link lists come from the untracked copy; RemoveRange starts tracking them as
                // Deleted.
                _context.RemoveRange(dashboard.Presentations);                
                _context.RemoveRange(dashboard.Profiles);
                // Children are saved first so their rows are gone before the dashboard row's
                // delete is issued.
                await _context.SaveChangesAsync();
                
                _context.Entry(dashboard).State = EntityState.Deleted;
                await _context.SaveChangesAsync();

                transaction.Commit();
            }
            catch (Exception) { transaction.Rollback(); return false; }

            return true;
        }
        /// <summary>
        /// Untracked; each dashboard comes with its profile and presentation links and the entities
        /// they point to.
        /// </summary>
        public async Task<IEnumerable<Dashboard>> SelectAll(int companyId)
        {
            
            return await _context.Dashboard.AsNoTracking()
                            .Where(c => c.Company.Id == companyId)
                                .Include(c => c.Profiles)
                                    .ThenInclude(c => c.Profile)
                                .Include(c => c.Presentations)
                                    .ThenInclude(c => c.Presentation)
                            .ToListAsync();
        }
        /// <summary>
        /// Returns null when the id exists only under another company.
        /// </summary>
        public async Task<Dashboard> SelectForId(int companyId, int id)
        {
            return await _context.Dashboard.AsNoTracking()
                            .Where(c => c.Company.Id == companyId && c.Id == id)
                                .Include(c => c.Profiles)
                                    .ThenInclude(c => c.Profile)
                                .Include(c => c.Presentations)
                                    .ThenInclude(c => c.Presentation)
                            .FirstOrDefaultAsync();
        }
        /// <summary>
        /// A dashboard with no profile links is shown to every profile. Otherwise it is shown only
        /// when one link points to ProfileId: linked to profiles 3 and 5, it appears for 5 and not
        /// for 4. An empty name or description filter places no limit. A filled one is matched as a
        /// substring with both sides upper-cased, so "sal" matches "Monthly Sales".
        /// </summary>
        public async Task<IEnumerable<Dashboard>> SelectGrid(int companyId, DashboardGridFilterDTO filter, int ProfileId)
        {
            return await _context.Dashboard.AsNoTracking()
                            .Where(c => c.Company.Id == companyId
                                    && (c.Profiles.Any() == false || (c.Profiles.Any() && c.Profiles.Where(x => x.Profile.Id == ProfileId).Any()))
                                    && ((string.IsNullOrEmpty(filter.DashboardName))
                                        || (!string.IsNullOrEmpty(filter.DashboardName)
                                            && c.Name.ToUpper().Contains(filter.DashboardName.ToUpper())))
                                    && ((string.IsNullOrEmpty(filter.DashboardDescription))
                                        || (!string.IsNullOrEmpty(filter.DashboardDescription)
                                            && c.Description.ToUpper().Contains(filter.DashboardDescription.ToUpper()))))
                                .Include(c => c.Profiles)
                                    .ThenInclude(c => c.Profile)
                                .Include(c => c.Presentations)
                                    .ThenInclude(c => c.Presentation)
                            .ToListAsync();                            
        }
        /// <summary>
        /// Runs the same query as SelectAll, but synchronously.
        /// </summary>
        public IEnumerable<Dashboard> SelectToCopy(int companyId)
        {
            return _context.Dashboard.AsNoTracking()
                            .Where(c => c.Company.Id == companyId)
                                .Include(c => c.Profiles)
                                    .ThenInclude(c => c.Profile)
                                .Include(c => c.Presentations)
                                    .ThenInclude(c => c.Presentation)
                            .ToList();
        }
        public Dashboard SelectByTemplateId(int companyId, string templateId)
        {
            // A null or empty templateId returns null without querying. Found rows come without
            // their links.
            if (string.IsNullOrEmpty(templateId)) { return null; }
            return _context.Dashboard.Where(c => c.Company.Id == companyId && c.TemplateId == templateId).AsNoTracking().FirstOrDefault();
        }
        /// <summary>
        /// Returns one row per filter of each query behind a presentation on the dashboard. Because
        /// the joins are inner, a presentation whose query has no filters gives no rows.
        /// </summary>
        public IEnumerable<FilterAndPresentationDTO> SelectPresentationFilters(int companyId, int dashboardId)
        {
            var connectionString = _context.Database.GetDbConnection().ConnectionString;

            var sql = new StringBuilder();
            sql.Append(" select f.\"Id\" as Id, f.\"Label\" as Label, f.\"DataType\" as DataType,     ");
            sql.Append("    p.\"Id\" as PresentationId, p.\"Name\" as PresentationName,               ");
            sql.Append("    p.\"Description\" as PresentationDescription, f.\"Alias\"  as Alias,      ");
            sql.Append("    q.\"DataSourceId\" as DataSourceId,f.\"DefaultValue\" as DefaultValue     ");
            sql.Append(" from \"Dashboard\" d                                                         ");
            sql.Append(" join \"DashboardPresentation\" dp on dp.\"DashboardId\"=d.\"Id\"             ");
            sql.Append(" join \"Presentation\" p on p.\"Id\"=dp.\"PresentationId\"                    ");
            sql.Append(" join \"Query\" q on q.\"Id\"=p.\"QueryId\"                                   ");
            sql.Append(" join \"Filter\" f on f.\"QueryId\"=q.\"Id\"                                  ");
            sql.Append(" Where d.\"CompanyId\"=:companyId                                             ");
            sql.Append(" and   d.\"Id\"=:dashboardId                                                  ");

            // A separate connection is used, so this read is outside any transaction open on the
            // context.
            using (var con = new OracleConnection(connectionString))
            {
                con.Open();

                // Dapper binds the anonymous object's properties to the :companyId and
                // :dashboardId placeholders by name.
                var filters = con.Query<FilterAndPresentationDTO>(sql.ToString(),
                                new { companyId = companyId, dashboardId = dashboardId }).ToList();

                con.Close();

                if (filters == null) { return null; }
                return filters;
            }
        }
    }
}
