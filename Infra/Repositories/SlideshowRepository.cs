/*
 * Stores slideshows per company in EF Core, together with their dashboard and profile link rows.
 * Every read and change is scoped by company id. Update and Delete both start from SelectForId, so
 * an id that belongs to another company behaves as not found. Add and Update ask the company
 * repository whether the company is a template repository and, if so, give the slideshow a GUID
 * TemplateId, which SelectByTemplateId can later match. SelectSlideshowFilters bypasses the
 * context and queries Oracle directly with Dapper.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Devart.Data.Oracle;
using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;
public class SlideshowRepository : ISlideshowRepository
{
    protected readonly ModelContext _context;
    /// <summary>
    /// Used in Add and Update only, to ask whether a company is a template repository; the answer
    /// decides whether TemplateId is assigned.
    /// </summary>
    protected readonly ICompanyRepository _companyRepository;

    public SlideshowRepository(ModelContext context, ICompanyRepository companyRepository)
    {
        _context = context;
        _companyRepository = companyRepository;
    }

    public async Task<Slideshow> Add(int companyId, Slideshow slideshow)
    {
        // A stub Company carrying only the id links the new row to the company without loading
        // that company from the database.
        slideshow.Company = new Company { Id = companyId };
        // For template-repository companies TemplateId becomes a fresh GUID string; for other
        // companies any TemplateId on the incoming object is kept as is.
        var isTemplateRepository = _companyRepository.CheckIfCompanyIsTemplateRepository(companyId);
        if (isTemplateRepository)
        {
            slideshow.TemplateId = System.Guid.NewGuid().ToString();
        }
        // Setting State affects only this entity, so each profile and dashboard link is marked
        // Added separately. A null list adds no links. Everything is inserted by the single
        // SaveChangesAsync.
        _context.Entry(slideshow).State = EntityState.Added;
        slideshow.Profiles?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
        slideshow.Dashboards?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
        await _context.SaveChangesAsync();
        return slideshow;
    }

    /// <summary>
    /// Company and TemplateId are taken from the stored row, so callers cannot change them here.
    /// An id not found for this company returns null.
    /// </summary>
    public async Task<Slideshow> Update(int companyId, Slideshow slideshow)
    {
        // Loads the stored row untracked and scoped to the company, so an id from another company
        // comes back null here.
        var slideshowDb = await SelectForId(companyId, slideshow.Id);
        if (slideshowDb == null)
        {
            return null;
        }
        slideshow.Company = slideshowDb.Company;
        slideshow.TemplateId = slideshowDb.TemplateId;
        // A stored slideshow with no TemplateId gets one once its company is a template
        // repository; an existing TemplateId is never replaced.
        var isTemplateRepository = _companyRepository.CheckIfCompanyIsTemplateRepository(companyId);
        if (isTemplateRepository && string.IsNullOrEmpty(slideshow.TemplateId))
        {
            slideshow.TemplateId = System.Guid.NewGuid().ToString();
        }
        // The link sets are replaced as a whole: every stored dashboard and profile link is marked
        // Deleted and every incoming one Added. A null incoming list therefore leaves the
        // slideshow with no links of that kind.
        slideshowDb.Dashboards?.ForEach(item => { _context.Entry(item).State = EntityState.Deleted; });
        slideshowDb.Profiles?.ForEach(item => { _context.Entry(item).State = EntityState.Deleted; });
        slideshow.Dashboards?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
        slideshow.Profiles?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
        // Modified marks every slideshow column as changed. The deletions, the insertions and this
        // update are all written by one SaveChangesAsync.
        _context.Entry(slideshow).State = EntityState.Modified;
        await _context.SaveChangesAsync();
        return slideshow;
    }

    public async Task<bool> Delete(int companyId, int id)
    {
        // A missing id, or one owned by another company, returns false before any transaction is
        // opened.
        var slideshow = await SelectForId(companyId, id);
        if (slideshow == null)
        {
            return false;
        }
        // Inside one transaction, dashboard links, then profile links, then the slideshow are
        // deleted, each with its own SaveChangesAsync. The link rows that reference the slideshow
        // are therefore gone before its own row is removed.
        using var transaction = _context.Database.BeginTransaction();
        // This loop sits outside the try, so a failure here skips the explicit Rollback and leaves
        // the transaction to the using disposal.
        foreach (var item in slideshow.Dashboards){
            _context.RemoveRange(item);
            await _context.SaveChangesAsync();
        }
        try
        {
            _context.RemoveRange(slideshow.Profiles);
            await _context.SaveChangesAsync();
            _context.Entry(slideshow).State = EntityState.Deleted;
            await _context.SaveChangesAsync();
            transaction.Commit();
        }
        catch (System.Exception ex)
        {
            transaction.Rollback();
            // After the rollback, the failure is rethrown as a plain Exception carrying only the
            // original message, so callers do not see the original exception type.
            throw new System.Exception(ex.Message);
        }
        return true;
    }

    public async Task<Slideshow> SelectForId(int companyId, int id)
    {
        // The company condition makes this the scoped lookup used by Update and Delete. It is the
        // only query here that also loads each dashboard's presentations and their Presentation.
        return await _context.Slideshow.Where(c => c.Company.Id == companyId && c.Id == id).AsNoTracking()
            .Include(c => c.Dashboards)
                .ThenInclude(c => c.Dashboard)
                    .ThenInclude(c => c.Presentations)
                        .ThenInclude(c => c.Presentation)
            .Include(c => c.Profiles)
                .ThenInclude(c => c.Profile)
            .Include(c => c.Company)
            .FirstOrDefaultAsync();
    }

    public async Task<IEnumerable<Slideshow>> SelectAll(int companyId)
    {
        // Loads dashboards, profiles and company for listing, but not the dashboards'
        // presentations.
        return await _context.Slideshow.Where(c => c.Company.Id == companyId)
            .AsNoTracking()
            .Include(c => c.Dashboards)
                .ThenInclude(d => d.Dashboard)
            .Include(c => c.Profiles)
                .ThenInclude(c => c.Profile)
            .Include(c => c.Company)
            .ToListAsync();
    }

    public async Task<IEnumerable<Slideshow>> SelectByProfile(int companyId, int profileId)
    {
        // Keeps slideshows with no profile links at all, plus those linked to profileId. Example
        // with profileId 5: a slideshow linked to {3, 5} is kept, one linked to {3} is dropped,
        // and one with no links is kept.
        return await _context.Slideshow.Where(c => c.Company.Id == companyId && (c.Profiles.Any() == false || c.Profiles.Where(x => x.Profile.Id == profileId).Any() == true))
            .AsNoTracking()
            .Include(c => c.Dashboards)
                .ThenInclude(d => d.Dashboard)
            .Include(c => c.Profiles)
                .ThenInclude(c => c.Profile)
            .Include(c => c.Company)
            .ToListAsync();
    }

    public IEnumerable<Slideshow> SelectToCopy(int companyId)
    {
        // Synchronous counterpart of SelectAll that returns the same dashboard and profile links
        // but does not include Company.
        return _context.Slideshow.Where(c => c.Company.Id == companyId)
            .AsNoTracking()
            .Include(c => c.Dashboards)
                .ThenInclude(d => d.Dashboard)
            .Include(c => c.Profiles)
                .ThenInclude(c => c.Profile).ToList();
    }

    public Slideshow SelectByTemplateId(int companyId, string templateId)
    {
        // A null or empty templateId returns null without querying.
        if (string.IsNullOrEmpty(templateId))
        {
            return null;
        }
        // Only the slideshow row itself is read; no links and no company are included.
        return _context.Slideshow.Where(c => c.Company.Id == companyId && c.TemplateId == templateId
        ).AsNoTracking().FirstOrDefault();
    }

    public IEnumerable<FilterAndDashboardDTO> SelectSlideshowFilters(int companyId, int slideshowId)
    {
        // The query runs on a new Oracle connection opened from the context's connection string,
        // so it is separate from any transaction the context holds.
        var connectionString = _context.Database.GetDbConnection().ConnectionString;
        var qsql = new StringBuilder();

        // Column aliases must match FilterAndDashboardDTO property names for Dapper to fill them.
        // The joins yield one row per filter of each presentation's query on each dashboard of the
        // slideshow, so a filter whose query serves several presentations or dashboards appears
        // more than once.
        qsql.Append(" select f.\"Id\" as Id, f.\"Label\" as Label, f.\"DataType\" as DataType,     ");
        qsql.Append("    d.\"Id\" as DashboardId, d.\"Name\" as DasboardName,                      ");
        qsql.Append("    p.\"Id\" as PresentationId, p.\"Name\" as PresentationName,               ");
        qsql.Append("    p.\"Description\" as PresentationDescription, f.\"Alias\"  as Alias,      ");
        qsql.Append("    q.\"DataSourceId\" as DataSourceId,f.\"DefaultValue\" as DefaultValue     ");
        qsql.Append(" from \"Slideshow\" s                                                         ");
        qsql.Append(" join \"SlideshowDashboard\" sp on sp.\"SlideshowId\"=s.\"Id\"                ");
        qsql.Append(" join \"Dashboard\" d on d.\"Id\"=sp.\"DashboardId\"                          ");
        qsql.Append(" join \"DashboardPresentation\" dp on dp.\"DashboardId\"=d.\"Id\"             ");
        qsql.Append(" join \"Presentation\" p on p.\"Id\"=dp.\"PresentationId\"                    ");
        qsql.Append(" join \"Query\" q on q.\"Id\"=p.\"QueryId\"                                   ");
        qsql.Append(" join \"Filter\" f on f.\"QueryId\"=q.\"Id\"                                  ");
        // The company check is on the dashboard's CompanyId, not on the slideshow's.
        qsql.Append(" Where d.\"CompanyId\"=:companyId                                             ");
        qsql.Append(" and   s.\"Id\"=:slideshowId                                                  ");

        using (var connection = new OracleConnection(connectionString))
        {
            connection.Open();
            // Dapper binds :companyId and :slideshowId by name from the anonymous object's
            // properties.
            var result =connection.Query<FilterAndDashboardDTO>(qsql.ToString(),new {companyId,slideshowId}).ToList();
            connection.Close();
            if (result == null)
            {
                return null;
            }
            return result;
        }
    }
}
