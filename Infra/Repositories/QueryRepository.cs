/*
 * Stores and reads Query entities through an Entity Framework Core context, scoped by company id.
 * Add and Update stamp audit values, upper-case filter labels inside the SQL text and rate the
 * processing cost against the company's limit. Because every read is untracked, they then set each
 * entry's state by hand before saving. For companies flagged as template repositories, queries
 * carry a GUID TemplateId, and Update pushes the template's changes onto every other query sharing
 * that id. Delete refuses while notifications reference the query; otherwise, inside one
 * transaction, it removes dependent presentations, then the query's children, then the query.
 */
namespace Infra.Repositories
{
    using Domain.Classes;
    using Domain.DTO;
    using Domain.Interfaces;
    using Domain.Notify;
    using Infra.Context;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Storage;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using global::Util;

    /// <summary>
    /// All reads here use AsNoTracking, so any write must attach its object graph by setting each
    /// entry's state explicitly. Delete also marks entities returned by the injected repositories
    /// as deleted through this class's own context.
    /// </summary>
    public class QueryRepository : IQueryRepository
    {
        /// <summary>
        /// Single context used for both reads and writes; entry states set on it are flushed only
        /// by the SaveChangesAsync calls in each method.
        /// </summary>
        protected readonly ModelContext _context;
        protected readonly ICompanyRepository _companyRepository;
        protected readonly IPresentationRepository _presentationRepository;
        protected readonly IDashboardPresentationRepository _dashboardPresentationRepository;
        protected readonly INotifier _notifier;
        protected readonly IPublishMenuRepository _publishMenuRepository;
        protected readonly INotificationsRepository _notificationsRepository;

        public QueryRepository(ModelContext context,
                               ICompanyRepository companyRepository,
                               IPresentationRepository presentationRepository,
                               IDashboardPresentationRepository dashboardPresentationRepository,
                               INotifier notifier,
                               IPublishMenuRepository publishMenuRepository,
                               INotificationsRepository notificationsRepository)
        {
            _context = context;
            _companyRepository = companyRepository;
            _presentationRepository = presentationRepository;
            _dashboardPresentationRepository = dashboardPresentationRepository;
            _notifier = notifier;
            _publishMenuRepository = publishMenuRepository;
            _notificationsRepository = notificationsRepository;
        }

        /// <summary>
        /// Returns null and saves nothing when the company does not exist; otherwise inserts the
        /// query with its filters, fields and tags in one save and returns the same instance.
        /// </summary>
        public async Task<Query> Add(int companyId, Query query)
        {
            var company = await _companyRepository.SelectForId(companyId);

            if (company == null)
                return null;

            // A fresh GUID marks the query as a template; Update later uses it to find the copies
            // that share it.
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId))
            {
                query.TemplateId = Guid.NewGuid().ToString();
            }

            query.Company = company;
            query.CreationDate = DateTime.Now;
            query.LastUpdateAuthorUser = null;
            query.IsActive = true;

            // Must run after Company is assigned, because the cost check reads query.Company.Id;
            // it may set IsActive back to false after the assignment above.
            await CheckAndSetStatusProcessCostQuery(query);
            
            // Setting an entry's state affects only that entity, so each filter and field is
            // marked Added separately below.
            _context.Entry(query).State = EntityState.Added;

            query.Filters?.ForEach(item => _context.Entry(item).State = EntityState.Added);
            query.Fields?.ForEach(item => _context.Entry(item).State = EntityState.Added);

            // Each label occurrence in the SQL text is replaced with its upper-case form before
            // the label itself is upper-cased, since the replacement searches for the original
            // label. Replace is case-sensitive: label "@client" turns "x = @client" into "x =
            // @CLIENT", but "@Client" is left alone.
            query.Filters?.ForEach(item => query.SqlQuery = query.SqlQuery.Replace(item.Label, item.Label.ToUpper()));
            query.Filters?.ForEach(item => item.Label = item.Label.ToUpper());

            // Tags with a positive id are treated as existing rows and re-attached as Modified, so
            // they are linked rather than inserted again; tags without an id become new rows.
            foreach(var tag in query.Tags)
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

            return query;
        }

        /// <summary>
        /// Returns null when the query id does not exist for this company. The stored version, read
        /// untracked with all its children, is the baseline for deciding which child rows to
        /// delete, update or insert.
        /// </summary>
        public async Task<Query> Update(int companyId, Query query)
        {
            var queryOriginal = await SelectForId(companyId, query.Id);
            if (queryOriginal == null)
                return null;

            var isCompanyTemplateRepository = _companyRepository.CheckIfCompanyIsTemplateRepository(companyId);
            
            // Server-owned values are copied from the stored row, so incoming data cannot change
            // the owning company, creator, creation date or an existing TemplateId.
            query.Company = queryOriginal.Company;
            query.CreationAuthorUser = queryOriginal.CreationAuthorUser;
            query.CreationDate = queryOriginal.CreationDate;
            query.IsActive = query.IsActive;
            query.TemplateId = queryOriginal.TemplateId;
            // The stored TemplateId is kept; a new GUID is generated only when the company is a
            // template repository and the query has none yet, for example a query created before
            // the company became one.
            query.TemplateId = (isCompanyTemplateRepository && string.IsNullOrEmpty(query.TemplateId) ? Guid.NewGuid().ToString() : query.TemplateId);

            // Same label upper-casing as in Add, done before the cost check and before saving.
            query.Filters?.ForEach(item => query.SqlQuery = query.SqlQuery.Replace(item.Label, item.Label.ToUpper()));
            query.Filters?.ForEach(item => item.Label = item.Label.ToUpper());

            await CheckAndSetStatusProcessCostQuery(query);

            query.LastUpdateDate = DateTime.Now;
            // Modified marks every scalar property as changed, so the whole row is written with
            // the incoming values.
            _context.Entry(query).State = EntityState.Modified;

            // This marks the user entity itself as Modified, so its values as sent are written to
            // the user row as well.
            if (query.LastUpdateAuthorUser != null)
            {
                _context.Entry(query.LastUpdateAuthorUser).State = EntityState.Modified;
            }

            // Stored fields whose id no longer appears in the incoming list are deleted; the
            // incoming Fields list is not null-checked here.
            foreach (var fields in queryOriginal.Fields)
            {
                if (!query.Fields.Any(c => c.Id == fields.Id))
                {
                    _context.Entry(fields).State = EntityState.Deleted;
                }
            }

            // An incoming field is updated only if it has an id and that id belonged to this
            // query. Anything else is reset to 0 and inserted; for example, an incoming field with
            // id 42 that the stored query does not own becomes a new row.
            foreach (var fields in query.Fields)
            {
                if (fields.Id > 0 && queryOriginal.Fields.Any(c => c.Id == fields.Id))
                {
                    _context.Entry(fields).State = EntityState.Modified;
                }
                else
                {
                    fields.Id = 0;
                    _context.Entry(fields).State = EntityState.Added;
                }
            }


            // Filters follow the same delete, update or insert rule as fields.
            foreach (var filter in queryOriginal.Filters)
            {
                if (!query.Filters.Any(c => c.Id == filter.Id))
                {
                    _context.Entry(filter).State = EntityState.Deleted;
                }
            }

            foreach (var filter in query.Filters)
            {
                if (filter.Id > 0 && queryOriginal.Filters.Any(c => c.Id == filter.Id))
                {
                    _context.Entry(filter).State = EntityState.Modified;
                }
                else
                {
                    filter.Id = 0;
                    _context.Entry(filter).State = EntityState.Added;
                }
            }


            // Tags follow the same rule; a removed tag's own row is deleted, not just its link to
            // the query.
            foreach (var tag in queryOriginal.Tags)
            {
                if (!query.Tags.Any(c => c.Id == tag.Id))
                {
                    _context.Entry(tag).State = EntityState.Deleted;
                }
            }

            foreach (var tag in query.Tags)
            {
                if (tag.Id > 0 && queryOriginal.Tags.Any(c => c.Id == tag.Id))
                {
                    _context.Entry(tag).State = EntityState.Modified;
                }
                else
                {
                    tag.Id = 0;
                    _context.Entry(tag).State = EntityState.Added;
                }
            }

            // The template query's own changes are saved before the copies are read, so the reload
            // at the line that fetches the template again sees the new child rows.
            await _context.SaveChangesAsync();

            if (isCompanyTemplateRepository)
            {
                // Copies are looked up by TemplateId across every company, excluding the template
                // itself.
                var queriesChildeAll = await SelectAllByTemplateId(query.TemplateId, queryOriginal.Id);

                foreach (var queryChild in queriesChildeAll)
                {
                    // Only these scalar values are carried over. Marking the copy Modified writes
                    // all of its loaded columns, so its name, description and data source keep the
                    // copy's own values.
                    queryChild.CreationAuthorUser = query.CreationAuthorUser;
                    queryChild.CreationDate = query.CreationDate;
                    queryChild.IsActive = query.IsActive;
                    queryChild.LastUpdateDate = query.LastUpdateDate;
                    queryChild.SqlQuery = query.SqlQuery;
                    _context.Entry(queryChild).State = EntityState.Modified;

                    // The copy's own fields, filters and tags give way to new rows copied from the
                    // template query's, read untracked with their ids cleared.
                    queryChild.Fields.ForEach(c => _context.Entry(c).State = EntityState.Deleted);
                    queryChild.Filters.ForEach(c => _context.Entry(c).State = EntityState.Deleted);
                    queryChild.Tags.ForEach(c => _context.Entry(c).State = EntityState.Deleted);
                    // The template is reloaded for each copy so that every copy receives its own
                    // untracked child instances; sharing one set between copies would attach the
                    // same objects twice.
                    var template = await SelectForId(companyId, query.Id);
                    queryChild.Fields = template.Fields;
                    queryChild.Filters = template.Filters;
                    queryChild.Tags = template.Tags;
                    // Clearing the ids makes the database assign new keys. Each copy becomes the
                    // parent of these rows through the collections assigned just above.
                    template.Fields.ForEach(c => { c.Id = 0; _context.Entry(c).State = EntityState.Added; });
                    template.Filters.ForEach(c => { c.Id = 0; _context.Entry(c).State = EntityState.Added; });
                    template.Tags.ForEach(c => { c.Id = 0; _context.Entry(c).State = EntityState.Added; });
                }
            }
            // Writes all copies in one save; when the company is not a template repository,
            // nothing is pending at this point.
            await _context.SaveChangesAsync();

            return query;
        }

        /// <summary>
        /// Reloads the company to read its cost settings. A limit of 0 or a cost of 0 leaves the
        /// query unchanged, and flags are only ever set to true here.
        /// </summary>
        private async Task CheckAndSetStatusProcessCostQuery(Query query)
        {
            var company = await _companyRepository.SelectForId(query.Company.Id);

            if (company.AICompanyExtension.QueryProcessingCostLimit == 0 || query.ProcessingCost == 0)
                return;

            // The cast to double keeps the fraction: a cost of 80 against a limit of 100 gives
            // 80.0.
            var percentuageToLimitCost = (double)query.ProcessingCost / company.AICompanyExtension.QueryProcessingCostLimit * 100;

            // Exceeding takes priority over the warning. With cost 120 and limit 100 the query is
            // flagged and deactivated. With cost 80, limit 100 and warning percentage 75, only the
            // warning flag is set. A cost exactly equal to the limit is not counted as exceeded.
            if (query.ProcessingCost > company.AICompanyExtension?.QueryProcessingCostLimit)
            {
                query.IsProcessingCostLimitExceeded = true;
                query.IsActive = false;
            }
            else if (percentuageToLimitCost >= company.AICompanyExtension?.QueryCostWarningPercentage)
            {
                query.HasProcessingCostLimitWarning = true;
            }
            
        }

        /// <summary>
        /// Untracked read of one query with its whole graph; returns null when the id belongs to
        /// another company. Update and Delete rely on the children it loads.
        /// </summary>
        public async Task<Query> SelectForId(int companyId, int id)
        {
            return await _context.Query
                                 .AsNoTracking()
                                 .Where(c => c.Company.Id == companyId && c.Id == id)
                                 .Include(c => c.DataSource)
                                 .ThenInclude(c => c.Provider)
                                 .Include(c => c.Tags)
                                 .Include(c => c.Filters)
                                 .Include(c => c.Fields)
                                 .Include(c => c.CreationAuthorUser)
                                 .Include(c => c.LastUpdateAuthorUser)
                                 .Include(c => c.Company)
                                 .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Loads all of the company's queries that have a creator, then groups them in memory by
        /// creator id, name and user name, giving one combo entry per distinct creator.
        /// </summary>
        public async Task<IEnumerable<QueryUsersDTO>> SelectForUserCreateCombo(int companyId)
        {
            var queries = await _context.Query.AsNoTracking()
                                .Where(c => c.Company.Id == companyId && c.CreationAuthorUser != null)
                                .Include(c => c.CreationAuthorUser)
                                .ToListAsync();

            var queriesGroupByCreationAuthor = queries.GroupBy(t => new {
                t.CreationAuthorUser.Id,
                t.CreationAuthorUser.Name,
                t.CreationAuthorUser.UserName
            });

            var returnList = queriesGroupByCreationAuthor.Select(grp => new QueryUsersDTO
            {
                Id = grp.Key.Id,
                Name = grp.Key.Name,
                Username = grp.Key.UserName
            });

            return returnList.ToList();
        }

        /// <summary>
        /// Lighter than SelectForId: fields and author users are not loaded.
        /// </summary>
        public async Task<IEnumerable<Query>> SelectAll(int companyId) =>
            await _context.Query.AsNoTracking()
                           .Where(c => c.Company.Id == companyId)
                           .Include(c => c.DataSource)
                           .Include(c => c.DataSource.Provider)
                           .Include(c => c.Tags)
                           .Include(c => c.Filters)
                           .ToListAsync();

        /// <summary>
        /// Returns an empty list, never null, when the query is not found for this company.
        /// </summary>
        public async Task<IEnumerable<Filter>> SelectFilters(int companyId, int queryId)
        {
            return (await _context.Query.AsNoTracking()
                                .Where(c => c.Company.Id == companyId && c.Id == queryId)
                                .Include(c => c.Filters)
                                .FirstOrDefaultAsync())?.Filters ?? new List<Filter>();
        }

        public async Task<IEnumerable<Query>> SelectByDataSource(int companyId, int dataSourceId) =>
             await _context.Query.AsNoTracking().Where(c => c.Company.Id == companyId && c.DataSource.Id == dataSourceId)
                .Include(c => c.DataSource)
                .Include(c => c.DataSource.Provider)
                .Include(c => c.Tags)
                .Include(c => c.Filters).ToListAsync();


        /// <summary>
        /// Filtering happens in memory after loading: only queries with at least one filter that
        /// carries a non-empty default value are returned.
        /// </summary>
        public async Task<IEnumerable<Query>> SelectByDataSourceDefaultValues(int companyId, int dataSourceId)
        {
            var queries = await _context.Query.AsNoTracking().Where(c => c.Company.Id == companyId && c.DataSource.Id == dataSourceId)
               .Include(c => c.DataSource)
               .Include(c => c.DataSource.Provider)
               .Include(c => c.Tags)
               .Include(c => c.Filters).ToListAsync();

            return queries.Where(x => x.Filters.Count > 0 && x.Filters.Any(x => !string.IsNullOrEmpty(x.DefaultValue)));
        }

        /// <summary>
        /// A date string that fails to parse leaves its variable at DateTime.MinValue, because
        /// TryParse writes the default on failure; an unparseable end date therefore becomes
        /// MinValue.
        /// </summary>
        public async Task<IEnumerable<Query>> SelectWithFilter(int companyId, QueryGridFilterDomainDTO filter)
        {
            var queryCreationPeriodStart = DateTime.MinValue;
            var queryCreationPeriodEnd = DateTime.MaxValue;
            var queryLastUpdatePeriodStart = DateTime.MinValue;
            var queryLastUpdatePeriodEnd = DateTime.MaxValue;

            if (!string.IsNullOrEmpty(filter.QueryCreationPeriodStart))
            {
                DateTime.TryParse(filter.QueryCreationPeriodStart, out queryCreationPeriodStart);
            }
            if (!string.IsNullOrEmpty(filter.QueryCreationPeriodEnd))
            {
                DateTime.TryParse(filter.QueryCreationPeriodEnd, out queryCreationPeriodEnd);
            }
            if (!string.IsNullOrEmpty(filter.QueryLastUpdatePeriodStart))
            {
                DateTime.TryParse(filter.QueryLastUpdatePeriodStart, out queryLastUpdatePeriodStart);
            }
            if (!string.IsNullOrEmpty(filter.QueryLastUpdatePeriodEnd))
            {
                DateTime.TryParse(filter.QueryLastUpdatePeriodEnd, out queryLastUpdatePeriodEnd);
            }
            
            // Each criterion is skipped when its input is empty. A date range applies only when
            // its start string is given, so an end date alone has no effect. The three cost flags
            // are combined with OR, so if none of them is set, no query matches. Tags match when
            // any tag description is in the list.
            var queriesList = await _context.Query.AsNoTracking()
                            .Where(c => c.Company.Id == companyId
                            && (filter.QueryIsActiveStatus == null || (filter.QueryIsActiveStatus != null && c.IsActive == filter.QueryIsActiveStatus))
                            && (filter.DataSource == 0 || (filter.DataSource > 0 && c.DataSource.Id == filter.DataSource))
                            && (string.IsNullOrEmpty(filter.QueryName) || (!string.IsNullOrEmpty(filter.QueryName) && c.Name.ToUpper().Contains(filter.QueryName.ToUpper())))
                            && (filter.QueryCreationAuthorUsers.Count() == 0 || (filter.QueryCreationAuthorUsers.Count() > 0 && filter.QueryCreationAuthorUsers.Contains(c.CreationAuthorUser.Id)))
                            && (filter.QueryLastUpdateAuthorUsers.Count() == 0 || (filter.QueryLastUpdateAuthorUsers.Count() > 0 && filter.QueryLastUpdateAuthorUsers.Contains(c.LastUpdateAuthorUser.Id)))
                            && (string.IsNullOrEmpty(filter.QueryCreationPeriodStart) || (!string.IsNullOrEmpty(filter.QueryCreationPeriodStart) && (c.CreationDate >= queryCreationPeriodStart && c.CreationDate <= queryCreationPeriodEnd)))
                            && (string.IsNullOrEmpty(filter.QueryLastUpdatePeriodStart) || (!string.IsNullOrEmpty(filter.QueryLastUpdatePeriodStart) && (c.LastUpdateDate >= queryLastUpdatePeriodStart && c.LastUpdateDate <= queryLastUpdatePeriodEnd)))
                            && (filter.QuerySatisfatoryProcessingCost && c.HasProcessingCostLimitWarning == false && c.IsProcessingCostLimitExceeded == false ||
                                filter.QueryHighProcessingCost && c.HasProcessingCostLimitWarning == true ||
                                filter.queryExceedsProcessingCostLimit && c.IsProcessingCostLimitExceeded == true)
                            && (filter.Tags.Count() == 0 || (filter.Tags.Count() > 0 && c.Tags.Where(x => filter.Tags.Contains(x.Description)).Any())))
                            .Include(c => c.DataSource)
                            .Include(c => c.DataSource.Provider)
                            .Include(c => c.Tags)
                            .Include(c => c.Filters)
                            .Include(c => c.CreationAuthorUser)
                            .Include(c => c.LastUpdateAuthorUser)
                            .ToListAsync();

            var queriesDomainList = new List<QueryGridDomainDTO>();

            foreach (var query in queriesList)
            {
                // One lookup per listed query against presentations and notifications;
                // HasExternalDependency is true when either one references the query.
                var presentation =  _context.Presentation.Where(c => c.Query.Id == query.Id).FirstOrDefault();
                var notification =  _context.Notifications.Where(c => c.Query.Id == query.Id).FirstOrDefault();
                var isPresentationOrNotification = (presentation == null && notification == null) ? false : true;

                var queryDomainDTO = new QueryGridDomainDTO
                {
                    Id = query.Id,
                    Name = query.Name,
                    Description = query.Description,
                    CreationDate = query.CreationDate,
                    IsActive = query.IsActive,
                    LastUpdateDate = query.LastUpdateDate,
                    CreationAuthorUser = query.CreationAuthorUser,
                    LastUpdateAuthorUser = query.LastUpdateAuthorUser,
                    DataSource = query.DataSource,
                    Tags = query.Tags,
                    Filters = query.Filters,
                    HasProcessingCostLimitWarning = query.HasProcessingCostLimitWarning,
                    HasExternalDependency = isPresentationOrNotification,
                    TemplateId = query.TemplateId
                };

                queriesDomainList.Add(queryDomainDTO);
            }

            return queriesDomainList;
        }

        /// <summary>
        /// Picks active queries of active companies whose data source provider has id 1, and that
        /// were both created and last updated more than 30 days ago, counted from local time now.
        /// </summary>
        public async Task<IEnumerable<Query>> SelectQueryToUpdateProcessingCost()
        {
            DateTime dateLimitToCostExpire = DateTime.Now.AddDays(-30);
            return await _context.Query.AsNoTracking()
               .Where(c => c.Company.Status == true && c.IsActive == true && c.DataSource.Provider.Id == 1
               && c.LastUpdateDate < dateLimitToCostExpire && c.CreationDate < dateLimitToCostExpire) // query should not to be executed in the last 30 days by the large amount of requests in processingCost
               .Include(c => c.Company)
               .Include(c => c.Filters)
               .Include(c => c.Tags)
               .Include(c => c.DataSource)
               .ThenInclude(c => c.Provider)
               .ToListAsync();
        }

        /// <summary>
        /// Synchronous, untracked read of the company's active queries with their full graph, for
        /// copying elsewhere.
        /// </summary>
        public IEnumerable<Query> SelectActiveToCopy(int companyId) =>
             _context.Query.AsNoTracking()
                           .Where(c => c.Company.Id == companyId && c.IsActive == true)
                           .Include(c => c.DataSource)
                           .ThenInclude(c => c.Provider)
                           .Include(c => c.Tags)
                           .Include(c => c.Filters)
                           .Include(c => c.Fields)
                           .Include(c => c.CreationAuthorUser)
                           .Include(c => c.LastUpdateAuthorUser)
                           .Include(c => c.Company)
                           .ToList();


        /// <summary>
        /// Returns null without querying when templateId is null or empty; otherwise returns the
        /// first matching query in the company, with no related data loaded.
        /// </summary>
        public Query SelectByTemplateId(int companyId, String templateId)
        {
            if (string.IsNullOrEmpty(templateId)) return null;

            return _context.Query
                           .AsNoTracking()
                           .Where(c => c.Company.Id == companyId && c.TemplateId == templateId)
                           .FirstOrDefault();
        }

        /// <summary>
        /// Searches every company, not just one, and excludes the template by id; returns null when
        /// templateId is null or empty.
        /// </summary>
        private async Task<IEnumerable<Query>> SelectAllByTemplateId(String templateId, int queryOriginalId)
        {
            if (string.IsNullOrEmpty(templateId)) return null;

            return await _context.Query
                                 .AsNoTracking()
                                 .Where(c => c.TemplateId == templateId)
                                 .Where(c => c.Id != queryOriginalId)
                                 .Include(c => c.DataSource)
                                 .ThenInclude(c => c.Provider)
                                 .Include(c => c.Tags)
                                 .Include(c => c.Filters)
                                 .Include(c => c.Fields)
                                 .ToListAsync();

        }

        /// <summary>
        /// Returns false and pushes a translated message to the notifier when any notification
        /// references the query, before a transaction is opened. Presentations, by contrast, are
        /// removed along with the query.
        /// </summary>
        public async Task<bool> Delete(int companyId, int id, int laguageId)
        {
            var listPresentationByQuery = await _presentationRepository.SelectForQueryId(companyId, id);
            var listNotificationByQuery = await _notificationsRepository.SelectForQueryId(companyId, id);

            if (listNotificationByQuery.Count() > 0)
            {
                _notifier.Handle(new Notification(TranslateMessages.Translate("Existem notificacões para a query selecionada. Excluir a notificação antes de remover a query", laguageId)));
                return false;
            }

            using IDbContextTransaction transaction = _context.Database.BeginTransaction();

            // Loaded untracked with its fields, filters and tags, which are deleted explicitly
            // further down.
            var query = await SelectForId(companyId, id);

            try
            {
                foreach (var presentation in listPresentationByQuery)
                {
                    // Dashboard entries and publish menus that point at the presentation are
                    // removed before the presentation itself.
                    var dashboardPresentation = await _dashboardPresentationRepository.SelectAllByPresentation(presentation.Id);
                    var listPublishMenu = await _publishMenuRepository.SelectByPresentationId(companyId, presentation.Id);

                    if (dashboardPresentation != null)
                    {
                        foreach(var item in dashboardPresentation)
                        {
                            _context.Entry(item).State = EntityState.Deleted;
                        }
                    }

                    if(listPublishMenu != null)
                    {
                        foreach(var publishMenu in listPublishMenu)
                        {
                            publishMenu.Profiles?.ForEach(c => _context.Remove<PublishMenuProfile>(c));
                            _context.Entry(publishMenu).State = EntityState.Deleted;
                        }
                    }

                    presentation.Tags?.ForEach(c => _context.Remove<PresentationTag>(c));
                    // The chart's grouper fields are saved as deleted before the chart is marked,
                    // so those rows are removed first; this intermediate save is still inside the
                    // transaction.
                    if (presentation.Chart != null)
                    {
                        _context.RemoveRange(presentation.Chart.GrouperFields);
                        await _context.SaveChangesAsync();
                        _context.Entry(presentation.Chart).State = EntityState.Deleted;
                    }
                    _context.Entry(presentation).State = EntityState.Deleted;
                }

                // Presentations are deleted first, then the query's child rows, then the query, so
                // each save removes rows that reference what the next save deletes.
                await _context.SaveChangesAsync();

                query.Fields?.ForEach(item => _context.Entry(item).State = EntityState.Deleted);
                query.Filters?.ForEach(item => _context.Entry(item).State = EntityState.Deleted);
                query.Tags?.ForEach(item => _context.Entry(item).State = EntityState.Deleted);

                await _context.SaveChangesAsync();


                _context.Entry(query).State = EntityState.Deleted;

                await _context.SaveChangesAsync();

                // Commits only after all saves succeed. Any exception rolls back every save made
                // in this transaction, including the intermediate ones, writes the exception to
                // the console and returns false without a notifier message.
                transaction.Commit();
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
                transaction.Rollback();
                return false;
            }

            return true;
        }
    }
}
