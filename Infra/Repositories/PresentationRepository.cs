/*
 * Stores and reads a company's presentations, each of which may carry a chart with grouper fields
 * and a list of tags. It uses an Entity Framework context for writes and entity loads, and Dapper
 * over a separate Oracle connection for read models that include dependency counts. Add, Update
 * and Delete set each entry's state by hand and then save, so every related row must be marked
 * explicitly. Update and Delete first reload the stored presentation through SelectForId and
 * report a missing one through the notifier instead of throwing. Delete removes the rows that
 * point at a presentation before the presentation itself, all inside one transaction.
 */
using Dapper;

using Devart.Data.Oracle;

using Domain.Classes;
using Domain.DTO;
using Domain.Interfaces;
using Domain.Notify;

using Infra.Context;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

using System.Text;

namespace Infra.Repositories
{
    public class PresentationRepository : IPresentationRepository
    {
        protected readonly ModelContext _context;
        /// <summary>
        /// Used only by Delete, together with _publishMenuRepository, to find the rows that
        /// reference a presentation before it is removed.
        /// </summary>
        protected readonly IDashboardPresentationRepository _dashboardPresentationRepository;
        protected readonly INotifier _notifier;
        protected readonly IPublishMenuRepository _publishMenuRepository;
        protected readonly ICompanyRepository _companyRepository;

        public PresentationRepository(ModelContext context, IDashboardPresentationRepository dashboardPresentationRepository,
            INotifier notifier, IPublishMenuRepository publishMenuRepository, ICompanyRepository companyRepository)
        {
            _context = context;
            _dashboardPresentationRepository = dashboardPresentationRepository;
            _notifier = notifier;
            _publishMenuRepository = publishMenuRepository;
            _companyRepository = companyRepository;
        }

        /// <summary>
        /// Inserts the presentation with its chart, grouper fields and tags in one save and returns
        /// the same instance.
        /// </summary>
        public async Task<Presentation> Add(int companyId, Presentation presentation)
        {
            // The caller's Company is replaced by a stub holding only companyId, so the stored row
            // belongs to the company passed in here.
            presentation.Company = new Company { Id = companyId };
            // Presentations created for a template company get a fresh GUID string as TemplateId;
            // all others keep whatever TemplateId they arrived with.
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId))
            {
                presentation.TemplateId = Guid.NewGuid().ToString();
            }

            // States are set per entry rather than through Add, so the chart, each grouper field
            // and each tag are marked Added one by one below before the single save.
            _context.Entry(presentation).State = EntityState.Added;
            if (presentation.Chart != null)
            {
                _context.Entry(presentation.Chart).State = EntityState.Added;
                if (presentation.Chart.GrouperFields != null)
                {
                    presentation.Chart.GrouperFields?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
                }
            }

            presentation.Tags?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Added;
            });
            await _context.SaveChangesAsync();

            return presentation;
        }

        /// <summary>
        /// Returns null after a not-found notification when no presentation with this id exists for
        /// the company.
        /// </summary>
        public async Task<Presentation> Update(int companyId, Presentation presentation)
        {
            Presentation presentationDatabase = await SelectForId(companyId, presentation.Id);
            if (presentationDatabase == null)
            {
                _notifier.Handle(new Notification("Apresentação não encontrada para o id " + presentation.Id));
                return null;
            }

            // Company and TemplateId always come from the stored row, so the values sent with the
            // update are ignored for both.
            presentation.Company = presentationDatabase.Company;
            presentation.TemplateId = presentationDatabase.TemplateId;
            // A template company's presentation that still has no TemplateId receives one here; an
            // existing TemplateId is kept.
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId) && string.IsNullOrEmpty(presentation.TemplateId))
            {
                presentation.TemplateId = Guid.NewGuid().ToString();
            }

            // Flags the Chart navigation as modified, so the presentation's link to its chart is
            // written even when the chart is added or removed below.
            _context.Entry(presentation).Reference(x => x.Chart).IsModified = true;
            _context.Entry(presentation).State = EntityState.Modified;
            // Three chart cases: a new chart on a presentation without one is inserted with its
            // fields, an existing chart is updated in place, and a chart dropped by the caller is
            // deleted.
            if (presentation.Chart != null)
            {
                if (presentationDatabase.Chart == null)
                {
                    _context.Entry(presentation.Chart).State = EntityState.Added;
                    if (presentation.Chart.GrouperFields != null)
                    {
                        presentation.Chart.GrouperFields?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
                    }
                }
                else
                {
                    // The incoming chart takes the stored chart's Id, so the existing chart row is
                    // updated instead of a second chart being created.
                    presentation.Chart.Id = presentationDatabase.Chart.Id;
                    _context.Entry(presentation.Chart).State = EntityState.Modified;

                    // Grouper fields are replaced wholesale rather than compared: every stored
                    // field is marked Deleted and every incoming field is marked Added.
                    presentationDatabase.Chart.GrouperFields?.ForEach(item => { _context.Entry(item).State = EntityState.Deleted; });
                    presentation.Chart.GrouperFields?.ForEach(item => { _context.Entry(item).State = EntityState.Added; });
                }
            }
            else if (presentation.Chart == null && presentationDatabase.Chart != null)
            {
                // The grouper fields are marked Deleted along with their chart, since they belong
                // to it.
                presentationDatabase.Chart.GrouperFields?.ForEach(item => { _context.Entry(item).State = EntityState.Deleted; });
                _context.Entry(presentationDatabase.Chart).State = EntityState.Deleted;
            }

            // Tags with a positive Id are updated and the others are inserted; stored tags that
            // are absent from the incoming list are not touched here.
            foreach (PresentationTag tag in presentation.Tags ?? new List<PresentationTag>())
            {
                if (tag.Id > 0)
                {
                    _context.Entry(tag).State = EntityState.Modified;
                }
                else
                {
                    _context.Entry(tag).State = EntityState.Added;
                }
            }

            await _context.SaveChangesAsync();

            return presentation;
        }

        /// <summary>
        /// Returns false in two cases: the presentation is not found (with a notification), or any
        /// step fails and the transaction is rolled back.
        /// </summary>
        public async Task<bool> Delete(int companyId, int id)
        {
            Presentation presentation = await SelectForId(companyId, id);
            if (presentation == null)
            {
                _notifier.Handle(new Notification("Apresentação não encontrada para o id " + id));
                return false;
            }

            using IDbContextTransaction transaction = _context.Database.BeginTransaction();
            // Dashboard links and publish menus that point at this presentation are loaded first,
            // because they have to be deleted before the presentation row.
            IEnumerable<DashboardPresentation> dashboardPresentation = await _dashboardPresentationRepository.SelectAllByPresentation(id);
            IEnumerable<PublishMenu> publishMenus = await _publishMenuRepository.SelectByPresentationId(companyId, id);

            try
            {
                if (dashboardPresentation != null)
                {
                    foreach (DashboardPresentation d in dashboardPresentation)
                    {
                        _context.Remove(d);
                    }
                }

                if (publishMenus != null)
                {
                    foreach (PublishMenu m in publishMenus)
                    {
                        _context.Remove(m);
                    }
                }

                // This save deletes the referencing rows first, so nothing still points at the
                // presentation when its own rows are removed.
                await _context.SaveChangesAsync();

                // Tags are only marked here; they are written by the final save.
                presentation.Tags?.ForEach(c => { _context.Remove(c); });

                if (presentation.Chart != null)
                {
                    // Grouper fields are saved away before the chart is marked Deleted, so the
                    // chart row is removed only after its fields are gone.
                    _context.RemoveRange(presentation.Chart.GrouperFields);
                    await _context.SaveChangesAsync();
                    _context.Entry(presentation.Chart).State = EntityState.Deleted;
                }

                // The final save deletes the tags, the chart and the presentation; the commit then
                // makes every save made in this method permanent together.
                _context.Entry(presentation).State = EntityState.Deleted;

                await _context.SaveChangesAsync();
                transaction.Commit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                transaction.Rollback();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads all of the company's presentations untracked, with chart fields, company, data
        /// source and provider, query, and tags with their Tag.
        /// </summary>
        public async Task<IEnumerable<Presentation>> SelectAll(int companyId)
        {
            return await _context.Presentation
                    .Where(c => c.Company.Id == companyId)
                        .Include(c => c.Chart)
                        .ThenInclude(c => c.GrouperFields)
                    .Include(c => c.Company)
                    .Include(c => c.DataSource)
                    .ThenInclude(c => c.Provider)
                    .Include(c => c.Query)
                    .Include(c => c.Tags)
                    .ThenInclude(c => c.Tag)
                    .AsNoTracking()
                .ToListAsync();
        }

        /// <summary>
        /// Lighter load filtered by query: only the chart with its fields and the tags are
        /// included, so Company, DataSource and Query are not loaded on the results.
        /// </summary>
        public async Task<IEnumerable<Presentation>> SelectForQueryId(int companyId, int queryId)
        {
            return await _context.Presentation
                    .Where(c => c.Company.Id == companyId && c.Query.Id == queryId)
                    .Include(c => c.Chart)
                    .ThenInclude(c => c.GrouperFields)
                    .Include(c => c.Tags)
                    .ThenInclude(c => c.Tag)
                    .AsNoTracking()
                .ToListAsync();
        }

        /// <summary>
        /// Filtering on both company and id means an id that belongs to another company yields
        /// null, which Update and Delete report as not found. DataSource is reached here through
        /// Query rather than through the presentation's own navigation.
        /// </summary>
        public async Task<Presentation> SelectForId(int companyId, int id)
        {
            return await _context.Presentation
                    .Where(c => c.Company.Id == companyId && c.Id == id)
                        .Include(c => c.Chart)
                        .ThenInclude(c => c.GrouperFields)
                    .Include(c => c.Company)
                    .Include(c => c.Query)
                    .ThenInclude(c => c.DataSource)
                    .ThenInclude(c => c.Provider)
                    .Include(c => c.Tags)
                    .ThenInclude(c => c.Tag)
                    .AsNoTracking()
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns an empty DTO, not null, when nothing matches. Otherwise it fills the DTO from
        /// one SQL row and then adds the chart and tags through the context.
        /// </summary>
        public PresentationWithExternalDependencyDTO SelectPresentationForId(int companyId, int id)
        {
            string connectionString = _context.Database.GetDbConnection().ConnectionString;
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append(" select \"Id\", \"Name\", \"Description\", \"DataSourceId\",                  ");
            strQuery.Append("        \"QueryId\", \"Type\", \"TableJson\", \"ChartId\" as PresentationChartId,            ");
            strQuery.Append("        (select count(*) from \"DashboardPresentation\"                       ");
            strQuery.Append("           where \"PresentationId\"=p.\"Id\") as TotalDashboardPresentation,  ");
            strQuery.Append("        (select count(*) from \"PublishMenu\"                                 ");
            strQuery.Append("          where \"PresentationId\"=p.\"Id\") as TotalPublishMenu,             ");
            strQuery.Append("        (select count(*) from \"Goal\"                                        ");
            // hasGoal holds the number of goals linked to the presentation rather than a flag;
            // zero means none.
            strQuery.Append("          where \"PresentationId\"=p.\"Id\") as hasGoal                       ");
            strQuery.Append(" from \"Presentation\" p                                                      ");
            strQuery.Append(" Where \"Id\"=:id                                                             ");
            strQuery.Append(" And \"CompanyId\"=:companyId                                                 ");
            // The new OracleConnection is built from the context's connection string, so this read
            // runs in its own session, apart from any transaction on the context.
            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                connection.Open();
                // Dapper binds :companyId and :id from the anonymous object's property names and
                // maps the columns to the DTO by name. For example, the PresentationChartId alias
                // fills PresentationChartId.
                var queryResult = connection.Query<PresentationWithExternalDependencyDTO>(strQuery.ToString(), new
                {
                    companyId,
                    id
                }).FirstOrDefault();

                if (queryResult == null)
                {
                    return new PresentationWithExternalDependencyDTO();
                }

                // The chart and its grouper fields are loaded using the chart id from the SQL row;
                // a null ChartId matches no chart and leaves Chart null.
                PresentationChart chart = _context.PresentationChart
                                        .Where(c => c.Id == queryResult.PresentationChartId)
                                            .Include(c => c.GrouperFields).FirstOrDefault();

                List<PresentationTag> tags = _context.PresentationTag.FromSqlRaw($"select * from \"PresentationTag\" where \"PresentationId\"={queryResult.Id}")
                                                                     .Include(c => c.Tag)
                                                                     .ToList();
                queryResult.Chart = chart;
                // Tags are reduced to their Tag descriptions; a tag whose Tag is not loaded yields
                // a null entry.
                queryResult.Tags = tags != null ? tags.Select(t => t.Tag?.Description).ToList() : null;
                // True when any dashboard or publish menu refers to the presentation; goals are
                // counted but do not affect it. For example, 0 dashboards and 2 menus gives true.
                queryResult.HasExternalDependency = queryResult.TotalDashboardPresentation > 0 || queryResult.TotalPublishMenu > 0 ? true : false;
                connection.Close();
                return queryResult;
            }
        }

        /// <summary>
        /// The base select is limited to the company, and each filter that is set adds one AND
        /// clause. Ids and type lists are written into the SQL text, while the name filter is
        /// passed as a bind parameter. Each row is then completed with four further context
        /// queries: chart, tags, data source and query.
        /// </summary>
        public IEnumerable<PresentationWithExternalDependencyDTO> SelectGrid(int companyId, PresentationGridFilterDTO filter)
        {
            string connectionString = _context.Database.GetDbConnection().ConnectionString;
            StringBuilder strQuery = new StringBuilder();
            strQuery.Append(" select \"Id\", \"Name\", \"Description\", \"DataSourceId\",                  ");
            strQuery.Append("        \"QueryId\", \"Type\", \"ChartId\" as PresentationChartId,            ");
            strQuery.Append("        (select count(*) from \"DashboardPresentation\"                       ");
            strQuery.Append("           where \"PresentationId\"=p.\"Id\") as TotalDashboardPresentation,  ");
            strQuery.Append("        (select count(*) from \"PublishMenu\"                                 ");
            strQuery.Append("          where \"PresentationId\"=p.\"Id\") as TotalPublishMenu              ");
            strQuery.Append(" from \"Presentation\" p                                                      ");
            strQuery.Append(" Where \"CompanyId\"=:companyId                                               ");
            // An id filter of zero or below is ignored, so 0 means no data source filter; QueryId
            // below follows the same rule.
            if (filter.DataSourceId > 0)
            {
                strQuery.Append($" And \"DataSourceId\"={filter.DataSourceId}  ");
            }

            if (filter.QueryId > 0)
            {
                strQuery.Append($" And \"QueryId\"={filter.QueryId}  ");
            }

            if (!string.IsNullOrEmpty(filter.PresentationName))
            {
                // Case-insensitive substring match: a filter of 'sales' matches a presentation
                // named 'Monthly SALES'.
                strQuery.Append(" And upper(\"Name\") like upper('%' || :presentationName || '%')  ");
            }

            // A null or false IsActiveQueryStatus applies no filter; only true limits the list to
            // presentations whose query has IsActive = 1.
            if (filter.IsActiveQueryStatus.GetValueOrDefault())
            {
                strQuery.Append(" And exists(select 1 from \"Query\" where \"Id\"=p.\"QueryId\" and \"IsActive\"=1) ");
            }

            if (filter.PresentationTypes?.Count > 0)
            {
                // Each type is wrapped in single quotes with inner quotes doubled, so the types
                // bar and o'x become 'bar','o''x' in the IN list.
                var types = string.Join(",", filter.PresentationTypes.Select(x => string.Format("'{0}'", x?.Replace("'", "''"))).ToList());
                strQuery.Append($" And \"Type\" in ({types}) ");
            }

            using (OracleConnection connection = new OracleConnection(connectionString))
            {
                connection.Open();
                // presentationName is always supplied; when the name filter is empty, the SQL has
                // no placeholder for it and the value goes unused.
                var results = connection.Query<PresentationWithExternalDependencyDTO>(strQuery.ToString(), new
                {
                    companyId,
                    presentationName = filter.PresentationName
                }).ToList();

                if (results == null)
                {
                    return null;
                }

                foreach (PresentationWithExternalDependencyDTO item in results)
                {
                    // Unlike SelectPresentationForId, the chart here is loaded without its grouper
                    // fields.
                    PresentationChart chart = _context.PresentationChart.Where(c => c.Id == item.PresentationChartId).FirstOrDefault();
                    List<PresentationTag> tags = _context.PresentationTag.FromSqlRaw($"select * from \"PresentationTag\" where \"PresentationId\"={item.Id}")
                                                                         .Include(c => c.Tag)
                                                                         .ToList();
                    DataSource dataSource = _context.DataSource.Where(c => c.Id == item.DataSourceId).FirstOrDefault();
                    Query query = _context.Query.Where(c => c.Id == item.QueryId).FirstOrDefault();
                    item.Chart = chart;
                    item.DataSource = dataSource;
                    item.Tags = tags != null ? tags.Select(t => t.Tag?.Description).ToList() : null;
                    item.QueryName = query?.Name;
                    item.QueryDescription = query?.Description;
                    // A missing query leaves QueryName and QueryDescription null and sets
                    // QueryIsActive to false.
                    item.QueryIsActive = query?.IsActive ?? false;
                    item.HasExternalDependency = item.TotalDashboardPresentation > 0 || item.TotalPublishMenu > 0 ? true : false;
                }

                connection.Close();
                return results;
            }
        }

        /// <summary>
        /// Synchronous, untracked load of the company's presentations with chart fields, company,
        /// query and tags; DataSource is not included.
        /// </summary>
        public IEnumerable<Presentation> SelectToCopy(int companyId)
        {
            return _context.Presentation
                    .Where(c => c.Company.Id == companyId)
                        .Include(c => c.Chart)
                        .ThenInclude(c => c.GrouperFields)
                    .Include(c => c.Company)
                    .Include(c => c.Query)
                    .Include(c => c.Tags)
                    .ThenInclude(c => c.Tag)
                    .AsNoTracking()
                .ToList();
        }

        /// <summary>
        /// Lists the presentations whose chart code is verticalBars and gives each a goal type. A
        /// goal with validity period values gives dateValue, and a goal without them gives
        /// serieValue. With no goal, the data type of the query field matching the first grouper
        /// field decides. Each presentation costs one extra query for its goal.
        /// </summary>
        public IEnumerable<PresentationForGoalsChartDTO> SelectForGoals(int companyId)
        {
            List<PresentationForGoalsChartDTO> listPresentations = new List<PresentationForGoalsChartDTO>();
            // The condition on Chart.ChartCode also drops presentations without a chart, because a
            // missing chart cannot match the code.
            List<Presentation> presentations = _context.Presentation
                .Where(c => c.Company.Id == companyId && c.Chart.ChartCode == "verticalBars")
                        .Include(c => c.Chart)
                        .ThenInclude(c => c.GrouperFields)
                    .Include(c => c.Query)
                    .ThenInclude(c => c.Fields)
                    .Include(c => c.DataSource)
                    .ThenInclude(c => c.Provider)
                    .AsNoTracking()
                .ToList();

            // An empty list, not null, is returned when no presentation matches.
            if (presentations == null || (presentations != null && presentations.Count() == 0))
            {
                return listPresentations;
            }

            foreach (Presentation presentation in presentations)
            {
                PresentationForGoalsChartDTO presentationForGoals = new PresentationForGoalsChartDTO
                {
                    Id = presentation.Id,
                    Name = presentation.Name,
                    Description = presentation.Description,
                    Type = presentation.Type,
                    ChartCode = presentation.Chart?.ChartCode,
                    QueryName = presentation.Query?.Name,
                    QueryDescription = presentation.Query?.Description,
                    IsActiveQueryStatus = presentation.Query != null ? presentation.Query.IsActive : false,
                    DataSource = new DataSourceGoalsDTO
                    {
                        Id = presentation.DataSource.Id,
                        Name = presentation.DataSource.Name,
                        ProviderName = presentation.DataSource.Provider.Description,
                        ProviderWmsAlcis = presentation.DataSource.ProviderWmsFenleto
                    }
                };

                // Only the first goal found for the presentation decides HasGoal and GoalType.
                Goal goal = _context.Goal.Where(c => c.Presentation.Id == presentation.Id)
                                                .Include(c => c.GoalValues)
                                                .Include(c => c.ValidityPeriodValues).FirstOrDefault();
                if (goal != null)
                {
                    presentationForGoals.HasGoal = true;
                    // A goal with at least one validity period value is date-based; for example, 3
                    // values give dateValue, and none or null give serieValue.
                    presentationForGoals.GoalType = goal.ValidityPeriodValues?.Count() > 0 ? "dateValue" : "serieValue";
                }
                else
                {
                    // Finds the query field whose ColumnName equals the first grouper field.
                    // DATETIME or DATE, in any letter case, gives dateValue; anything else,
                    // including no matching field, gives serieValue.
                    QueryFields field = presentation.Query?.Fields.Where(c => c.ColumnName == presentation.Chart.GrouperFields.FirstOrDefault()?.GrouperField).FirstOrDefault();
                    if (field?.DataType.ToUpper() == "DATETIME" || field?.DataType.ToUpper() == "DATE")
                    {
                        presentationForGoals.GoalType = "dateValue";
                    }
                    else
                    {
                        presentationForGoals.GoalType = "serieValue";
                    }
                }

                listPresentations.Add(presentationForGoals);
            }

            return listPresentations;
        }

        public Presentation SelectByTemplateId(int companyId, string templateId)
        {
            // A null or empty templateId returns null at once, so presentations without a template
            // link are never matched.
            if (string.IsNullOrEmpty(templateId))
            {
                return null;
            }

            // Returns the first match for the company, untracked and without related entities
            // loaded.
            return _context.Presentation
                            .Where(c => c.Company.Id == companyId && c.TemplateId == templateId)
                            .AsNoTracking()
                            .FirstOrDefault();
        }
    }
}
