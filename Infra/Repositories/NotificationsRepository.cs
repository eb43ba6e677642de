/*
 * Stores and reads a company's notification rules through an EF Core context. Validation failures
 * go to the injected notifier as translated messages, and the method returns null. Add and Update
 * attach the incoming object graph by setting entry states by hand, then save once at the end.
 * Rules whose trigger type is "EVENT" also register a WMS event hook through the WMS API
 * repository, and UpdateStatus registers or deletes that hook as a rule is switched on or off.
 * Every query here uses AsNoTracking, so the write methods attach what they load themselves. Rules
 * of template companies carry a GUID template id, which SelectByTemplateId looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using Util;
using Domain.Classes;

namespace Infra.Repositories
{
    public class NotificationsRepository : INotificationsRepository
    {

        /// <summary>
        /// Shared by every method; the write methods set entry states on it directly and save once
        /// per call.
        /// </summary>
        protected readonly ModelContext _context;
        protected readonly ICompanyRepository _companyRepository;
        protected readonly IApiEventWmsRepository _apiEventWmsRepository;
        protected readonly IEventTypeRepository _eventTypeRepository;
        protected readonly ILanguageRepository _languageRepository;
        /// <summary>
        /// Receives every translated validation or error message; callers must check it, because
        /// failing methods only return null or false.
        /// </summary>
        protected readonly INotifier _notifier;


        public NotificationsRepository(ModelContext context, ICompanyRepository companyRepository, IApiEventWmsRepository apiEventWmsRepository, INotifier notifier, IEventTypeRepository eventTypeRepository, ILanguageRepository languageRepository)
        {
            _context = context;
            _companyRepository = companyRepository;
            _apiEventWmsRepository = apiEventWmsRepository;
            _notifier = notifier;
            _eventTypeRepository = eventTypeRepository;
            _languageRepository = languageRepository;
        }

        /// <summary>
        /// Returns the saved rule, or null after a message is sent to the notifier. Steps run in
        /// this order: company check, trigger-specific checks, language lookup, id and audit
        /// fields, attaching the graph, WMS hook registration for event rules, then a single save.
        /// </summary>
        public async Task<Notifications> Add(int companyId, Notifications notifications, int language)
        {

            // The id is taken by hand as the current maximum plus one, e.g. a maximum of 41 gives
            // the new rule 42. On an empty table Max on an int throws, the empty catch swallows
            // it, lastId stays 0 and the first rule gets id 1.
            int lastId = 0;
            try
            {
                lastId = _context.Notifications.Max(p => p.Id);
            }
            catch
            {

            }

            // The company is looked up by id alone; its absence stops the add before anything is
            // attached.
            var company = await _companyRepository.SelectForId(companyId);

            if (company == null)
            {
                // The missing company id is appended in parentheses, e.g. "(15)", after the
                // translated text.
                _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Empresa_nao_localizada", language) + "(" + companyId + ")"));
                return null;
            }

            // Compared in upper case, so "event", "Event" and "EVENT" all take this branch.
            if (notifications.TriggerType.ToUpper() == "EVENT")
            {
                // Event rules are pushed to the WMS, so a company without a WMS connection string
                // is rejected.
                if (string.IsNullOrEmpty(company.ConnectionString))
                {
                    _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("String_conexao_Wms_nao_informado", language)));
                    return null;
                }
                // GenerateToken clears the change tracker, so the token is made before anything
                // below is marked for saving.
                if (string.IsNullOrEmpty(company.TokenWmsAuthentication))
                    company = await _companyRepository.GenerateToken(companyId);
            }
            else
            {
                // Any other trigger type sends mail, so it needs at least one addressee.
                if (notifications.AddresseeEmails == null || notifications.AddresseeEmails?.Count == 0)
                {
                    _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Informe_pelo_menos_um_email", language)));
                    return null;
                }
            }

            // When initials are given, the incoming language is replaced by the row that
            // SelectForInitials returns for them; with empty initials the incoming language object
            // is kept as sent.
            if (!string.IsNullOrEmpty(notifications.Language.Initials))
            {
                notifications.Language = await _languageRepository.SelectForInitials(notifications.Language.Initials);
            }

            // Written before attaching, so the row is inserted with this explicit key.
            notifications.Id = ++lastId;
            notifications.Company = company;
            notifications.CreationDate = DateTime.Now;
            // A new rule has no last-update author, whatever the request carried.
            notifications.LastUpdateAuthorUser = null;

            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId))
            {
                notifications.TemplateId = Guid.NewGuid().ToString();
            }

            // Setting State on an entry changes only that entity, not its graph, so each child
            // collection below is marked Added one item at a time.
            _context.Entry(notifications).State = EntityState.Added;

            notifications.AddresseeEmails?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Added;
            });
            notifications.WeekDays?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Added;
            });
            notifications.EventEntities?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Added;
            });
            notifications.QueryFiltersEventParametersMap?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Added;
            });

            // Checked after the graph is attached. A missing event type or a failed hook
            // registration returns before SaveChangesAsync, so nothing is written.
            if (notifications.TriggerType.ToUpper() == "EVENT")
            {
                if (notifications.EventType == null)
                {
                    _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Tipo_evento_nao_encontrado", language)));
                    return null;
                }
                else
                {
                    // The event type is replaced by the stored one with the same id, which
                    // supplies the ApiName used to register the hook.
                    notifications.EventType = await _eventTypeRepository.SelectForId(notifications.EventType.Id);
                }

                // The rule's creation author labels the hook; a false result means the notifier
                // already holds the reason.
                if (!await ActiveNotificationWMS(notifications, notifications.CreationAuthorUser, language))
                {
                    return null;
                }
            }

            // One save inserts the rule together with all the children marked Added above.
            await _context.SaveChangesAsync();

            return notifications;
        }
        /// <summary>
        /// Returns true once the WMS event API repository accepts the hook, and false when its Add
        /// returns null or any step throws. A thrown exception is reported twice: once with the
        /// translated prefix and once as the bare message. It is used both when a rule is added and
        /// when one is switched on.
        /// </summary>
        private async Task<bool> ActiveNotificationWMS(Notifications notification, User userActive, int language)
        {
            try
            {

                // The hook call needs the company's WMS token, so a missing one is generated first
                // and the returned company replaces the rule's company.
                if (string.IsNullOrEmpty(notification.Company.TokenWmsAuthentication))
                {
                    notification.Company = await _companyRepository.GenerateToken(notification.Company.Id);
                }

                // A rule of a template company that has no template id yet gets one here; an
                // existing one is kept, so copies still match it.
                if (_companyRepository.CheckIfCompanyIsTemplateRepository(notification.Company.Id) && string.IsNullOrEmpty(notification.TemplateId))
                {
                    notification.TemplateId = Guid.NewGuid().ToString();
                }

                // The user label joins id and name, e.g. user 7 named "admin" gives "7 - admin";
                // with a null user both parts become empty and the label is " - ".
                ApiEventWms apiWms = new ApiEventWms(notification.EventType.ApiName, notification.Company.Id, notification.Company.TokenWmsAuthentication, userActive?.Id + " - " + userActive?.UserName);

                if (await _apiEventWmsRepository.Add(apiWms, notification.Company) == null)
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Ocorreu_erro_ao_ativar_evento_no_Wms: ", language) + ex.Message));
                _notifier.Handle(new Domain.Notify.Notification(ex.Message));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overwrites the stored rule with the incoming one and returns the incoming object. Fields
        /// the client may not change are copied from the stored row, and child collections are
        /// replaced as a whole.
        /// </summary>
        public async Task<Notifications> Update(int companyId, Notifications notifications, int language)
        {
            

            // Loaded without tracking, so the original and the incoming rule can both be attached
            // below.
            Notifications notificOriginal = await SelectForId(companyId, notifications.Id);
            // The lookup is scoped to the company, so a rule id belonging to another company is
            // reported as not found.
            if (notificOriginal == null)
            {
                _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Notificacao_nao_localizada", language)));
                return null;
            }

            // Matched case-sensitively against lowercase "periodic", unlike the upper-case
            // comparison used in Add and UpdateStatus.
            if (notifications.TriggerType == "periodic")
            {

                // Only when the periodicity changes are the fields that the new periodicity does
                // not use reset. Switching to "hourly" clears day of month, day of week, the
                // weekday list and the time, and keeps HourInterval. An unknown value resets
                // nothing.
                if (notificOriginal.Periodicity != notifications.Periodicity)
                {
                    switch (notifications.Periodicity)
                    {
                        case "hourly":

                            notifications.DayOfMonth = 0;
                            notifications.DayOfTheWeek = 0;
                            notifications.WeekDays = new List<NotificationsWeekDays>();
                            notifications.Time = "";
                            break;

                        case "daily":

                            notifications.HourInterval = 0;
                            notifications.DayOfMonth = 0;
                            notifications.DayOfTheWeek = 0;
                            break;

                        case "weekly":

                            // Weekly keeps DayOfTheWeek and also clears the WeekDays list.
                            notifications.HourInterval = 0;
                            notifications.DayOfMonth = 0;
                            notifications.WeekDays = new List<NotificationsWeekDays>();
                            break;

                        case "monthly":

                            notifications.HourInterval = 0;
                            notifications.DayOfTheWeek = 0;
                            notifications.WeekDays = new List<NotificationsWeekDays>();
                            break;
                    }
                }

                // Only periodic rules are required to keep at least one addressee on update.
                if (notifications.AddresseeEmails == null || notifications.AddresseeEmails?.Count == 0)
                {
                    _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Informe_pelo_menos_um_email", language)));
                    return null;
                }
            }

            if (!string.IsNullOrEmpty(notifications.Language.Initials))
            {
                notifications.Language = await _languageRepository.SelectForInitials(notifications.Language.Initials);
            }

            // A template company's rule that has never had a template id gets one now; the value
            // reaches the saved row through the copy below.
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId) && string.IsNullOrEmpty(notificOriginal.TemplateId))
            {
                notificOriginal.TemplateId = Guid.NewGuid().ToString();
            }

            // Template id, creation author, creation date and last triggered date come from the
            // stored row, so the incoming payload cannot overwrite them.
            notifications.TemplateId = notificOriginal.TemplateId;
            notifications.CreationAuthorUser = notificOriginal.CreationAuthorUser;
            notifications.CreationDate = notificOriginal.CreationDate;
            notifications.LastTriggeredDate = notificOriginal.LastTriggeredDate;

            // The stored children are deleted and the incoming ones added as new rows (their ids
            // cleared, so one sent back does not clash with its deleted twin): the incoming set
            // replaces the stored one.
            notificOriginal.AddresseeEmails?.ForEach(item =>
            {
                // The stored children are tracked under their old keys so they can be deleted,
                // which is possible because SelectForId loaded them without tracking.
                _context.Entry(item).State = EntityState.Deleted;
            });
            notificOriginal.WeekDays?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Deleted;
            });
            notificOriginal.QueryFiltersEventParametersMap?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Deleted;
            });
            notificOriginal.EventEntities?.ForEach(item =>
            {
                _context.Entry(item).State = EntityState.Deleted;
            });
            // Modified makes EF write every scalar column of the rule from the incoming values.
            _context.Entry(notifications).State = EntityState.Modified;
            // LastUpdateAuthorUser must be set by the caller; Entry throws on a null entity.
            _context.Entry(notifications.LastUpdateAuthorUser).State = EntityState.Modified;


            //criar relacoes novas
            notifications.AddresseeEmails?.ForEach(item =>
            {
                item.Id = 0;
                _context.Entry(item).State = EntityState.Added;
            });
            notifications.WeekDays?.ForEach(item =>
            {
                item.Id = 0;
                _context.Entry(item).State = EntityState.Added;
            });
            notifications.QueryFiltersEventParametersMap?.ForEach(item =>
            {
                item.Id = 0;
                _context.Entry(item).State = EntityState.Added;
            });
            notifications.EventEntities?.ForEach(item =>
            {
                item.Id = 0;
                _context.Entry(item).State = EntityState.Added;
            });

            // Set after attaching; the entry is already Modified, so this value is part of the
            // update.
            notifications.LastUpdateDate = DateTime.Now;
            await _context.SaveChangesAsync();

            return notifications;
        }

        /// <summary>
        /// Records when a rule last fired. A missing rule returns null without any notifier
        /// message.
        /// </summary>
        public async Task<Notifications> UpdateLastTriggeredDate(int companyId, int notificationId, DateTime lastTriggeredDate)
        {
            Notifications notification = await SelectForId(companyId, notificationId);
            if (notification == null)
            {
                return null;
            }

            notification.LastTriggeredDate = lastTriggeredDate;

            _context.Entry(notification).State = EntityState.Modified;
            await _context.SaveChangesAsync();
            // Detached after saving so the context no longer tracks this instance, and a later
            // attach of another copy with the same id does not clash with it.
            _context.Entry(notification).State = EntityState.Detached;

            return notification;
        }

        /// <summary>
        /// Switches a rule on or off and returns it, or null after a message. For event rules,
        /// switching on registers the WMS hook. Switching off deletes the company's hook for that
        /// event type only when no other active rule still uses it.
        /// </summary>
        public async Task<Notifications> UpdateStatus(int companyId, int notificationId, bool status, User userUpdate, int language)
        {
            Notifications notification = await SelectForId(companyId, notificationId);
            if (notification == null)
            {
                _notifier.Handle(new Domain.Notify.Notification(TranslateMessages.Translate("Notificacao_nao_localizada", language)));
                return null;
            }

            notification.Status = status;
            notification.LastUpdateAuthorUser = userUpdate;
            notification.LastUpdateDate = DateTime.Now;

            if (notification.TriggerType.ToUpper() == "EVENT")
            {
                // The current rule is excluded, so only other rules count. For example, with two
                // active rules on the same event type, disabling one leaves the hook in place.
                bool existsEventActive = await ExistsNotificationsEventActive(companyId, notification.EventType.Type.ToUpper(), notificationId);
                if (notification.Status)
                {
                    if (!await ActiveNotificationWMS(notification, notification.LastUpdateAuthorUser, language))
                    {
                        return null;
                    }
                }
                else if (!existsEventActive)
                {
                    // The event type is passed in upper case; a false result aborts before the
                    // status is saved.
                    if (!await _apiEventWmsRepository.Delete(notification.Company, notification.EventType.Type.ToUpper()))
                    {
                        return null;
                    }
                }
            }

            // Attached only now: registering the hook may generate the company's token, which
            // clears the change tracker.
            _context.Entry(notification).State = EntityState.Modified;
            await _context.SaveChangesAsync();

            return notification;
        }

        /// <summary>
        /// Returns the company's rules with addressees, weekdays, query and event type, but without
        /// event entities or filter mappings.
        /// </summary>
        public async Task<IEnumerable<Notifications>> SelectAll(int companyId)
        {
            return await _context.Notifications
                                 .Where(c => c.Company.Id == companyId)
                                 .Include(c => c.AddresseeEmails)
                                 .Include(c => c.WeekDays)
                                 .Include(c => c.Query)
                                 .Include(c => c.EventType)
                                 .AsNoTracking().ToListAsync();
        }

        /// <summary>
        /// Returns the company's rules bound to one query, without the query itself loaded.
        /// </summary>
        public async Task<IEnumerable<Notifications>> SelectForQueryId(int companyId, int queryId)
        {
            return await _context.Notifications
                                .Where(c => c.Company.Id == companyId && c.Query.Id == queryId)
                                .Include(c => c.AddresseeEmails)
                                .Include(c => c.WeekDays)
                                .Include(c => c.EventType)
                                .AsNoTracking()
                                .ToListAsync();
        }

        /// <summary>
        /// Returns the company's active rules whose event type matches ignoring case, with the full
        /// graph an event run reaches: query data source and filters, event entities,
        /// filter-to-parameter mappings, translated names, and the language preferences of both
        /// authors.
        /// </summary>
        public async Task<IEnumerable<Notifications>> SelectAllNotificationsEvent(int companyId, string eventType)
        {
            return await _context.Notifications
                                    .Where(c => c.Company.Id == companyId && c.Status == true && c.EventType.Type.ToUpper() == eventType.ToUpper())
                                    .Include(c => c.AddresseeEmails)
                                    .Include(c => c.Company)
                                    .Include(c => c.Query)
                                    .ThenInclude(c => c.DataSource)
                                    .Include(c => c.Query)
                                    .ThenInclude(c => c.Filters)
                                    .Include(c => c.EventEntities)
                                    .ThenInclude(c => c.Entity)
                                    .Include(c => c.EventType)
                                    .ThenInclude(c => c.Parameters)
                                    .ThenInclude(c => c.TranslatedName)
                                    .Include(c => c.EventType)
                                    .ThenInclude(c => c.TranslatedName)
                                    .Include(c => c.QueryFiltersEventParametersMap)
                                    .ThenInclude(c => c.QueryFilter)
                                    .Include(c => c.QueryFiltersEventParametersMap)
                                    .ThenInclude(c => c.EventParameter)
                                    .ThenInclude(c => c.TranslatedName)
                                    .Include(c => c.Language)
                                    .Include(c => c.CreationAuthorUser)
                                    .ThenInclude(c => c.Preferences)
                                    .ThenInclude(c => c.Language)
                                    .Include(c => c.LastUpdateAuthorUser)
                                    .ThenInclude(c => c.Preferences)
                                    .ThenInclude(c => c.Language)
                                    .AsNoTracking()
                                    .ToListAsync();
        }

        /// <summary>
        /// Returns true when at least one active rule of the company, other than notificationId,
        /// has the given event type, compared ignoring case.
        /// </summary>
        public async Task<bool> ExistsNotificationsEventActive(int companyId, string eventType, int notificationId)
        {
            var notifications = await _context.Notifications.Where(c => c.Company.Id == companyId && c.Status == true && c.EventType.Type.ToUpper() == eventType.ToUpper() && c.Id != notificationId).AsNoTracking().ToListAsync();
            return notifications.Count > 0;
        }

        /// <summary>
        /// Returns the company's rule with its full graph, or null. Update, UpdateStatus and
        /// UpdateLastTriggeredDate attach the result themselves, which works because it is loaded
        /// untracked.
        /// </summary>
        public async Task<Notifications> SelectForId(int companyId, int id)
        {
            return await _context.Notifications
                                .Where(c => c.Company.Id == companyId && c.Id == id)
                                .Include(c => c.AddresseeEmails)
                                .Include(c => c.EventType)                        
                                .Include(c => c.WeekDays)
                                .Include(c => c.Language)
                                .Include(c => c.Company)
                                .Include(c => c.CreationAuthorUser)
                                .ThenInclude(c => c.Preferences)
                                .ThenInclude(c => c.Language)
                                .Include(c => c.Query)
                                .ThenInclude(c => c.DataSource)
                                .ThenInclude(c => c.Provider)
                                .Include(c => c.Query)
                                .ThenInclude(c => c.Filters)
                                .Include(c => c.EventEntities)
                                .ThenInclude(c => c.Entity)
                                .ThenInclude(c => c.TranslatedName)
                                .Include(c => c.QueryFiltersEventParametersMap)
                                .ThenInclude(c => c.EventParameter)
                                .ThenInclude(c => c.TranslatedName)
                                .Include(c => c.QueryFiltersEventParametersMap)
                                .ThenInclude(c => c.QueryFilter)
                                .Include(c => c.EventType)
                                .ThenInclude(c => c.TranslatedName)
                                .AsNoTracking().FirstOrDefaultAsync();
        }

        /// <summary>
        /// Loads a smaller graph than SelectForId: no authors, no data source provider, and no
        /// translated names.
        /// </summary>
        public async Task<Notifications> SelectForIdDetach(int companyId, int id)
        {
            var notification = await _context.Notifications
                                .Where(c => c.Company.Id == companyId && c.Id == id)
                                .Include(c => c.AddresseeEmails)
                                .Include(c => c.EventType)
                                .Include(c => c.WeekDays)
                                .Include(c => c.Language)
                                .Include(c => c.Company)
                                .Include(c => c.Query)
                                .ThenInclude(c => c.DataSource)
                                .Include(c => c.Query)
                                .ThenInclude(c => c.Filters)
                                .Include(c => c.EventEntities)
                                .ThenInclude(c => c.Entity)
                                .Include(c => c.QueryFiltersEventParametersMap)
                                .ThenInclude(c => c.EventParameter)
                                .Include(c => c.QueryFiltersEventParametersMap)
                                .ThenInclude(c => c.QueryFilter)
                                .AsNoTracking().FirstOrDefaultAsync();

            if (notification != null)
            {
                _context.Entry(notification).State = EntityState.Detached;
            }

            return notification;
        }

        /// <summary>
        /// Eventos periodicos
        /// </summary>
        public async Task<IEnumerable<Notifications>> SelectPeriodicActive()
        {

            // Returns active periodic rules of every company. A rule passes when its expiration
            // date is later than now or equals DateTime.MinValue, so an unset date never expires
            // it.
            return await _context.Notifications
                                .Where(c => c.TriggerType == "periodic" && (c.ExpirationDate > DateTime.Now || c.ExpirationDate == DateTime.MinValue) && c.Status == true)
                                .Include(c => c.Query)
                                .ThenInclude(c => c.DataSource)
                                .ThenInclude(c => c.Provider)
                                .Include(c => c.Query)
                                .ThenInclude(c => c.Filters)
                                .Include(c => c.CreationAuthorUser)
                                .ThenInclude(c => c.Preferences)
                                .ThenInclude(c => c.Language)
                                .Include(c => c.Company)
                                .Include(c => c.AddresseeEmails)
                                .Include(c => c.WeekDays)
                                .Include(c => c.Language)
                                .AsNoTracking()
                                .ToListAsync();
        }

        /// <summary>
        /// Synchronous and untracked; returns each rule of the company with the relations listed
        /// below, but without filter mappings or query filters.
        /// </summary>
        public IEnumerable<Notifications> SelectToCopy(int companyId)
        {
            return _context.Notifications
                                .Where(c => c.Company.Id == companyId)
                                .Include(c => c.Query)
                                .Include(c => c.CreationAuthorUser)
                                .Include(c => c.Company)
                                .Include(c => c.AddresseeEmails)
                                .Include(c => c.WeekDays)
                                .Include(c => c.Language)
                                .Include(c => c.EventType)
                                .Include(c => c.EventEntities)
                                .AsNoTracking().ToList();
        }

        public Notifications SelectByTemplateId(int companyId, string templateId)
        {
            // An empty template id returns null here, so rules without a template id never match
            // one another.
            if (string.IsNullOrEmpty(templateId))
            {
                return null;
            }

            // When several rules share the template id, FirstOrDefault returns the first one
            // found.
            return _context.Notifications.Where(c => c.Company.Id == companyId && c.TemplateId == templateId).AsNoTracking().FirstOrDefault();
        }

    }
}
