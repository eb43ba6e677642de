/*
 * Persists a company's published menu entries through the EF Core context and reports rule
 * failures through the injected notifier instead of throwing. Every read filters by company id and
 * is loaded with AsNoTracking, so the write methods attach detached instances and set each entry's
 * state by hand before saving. A menu's key must be unique within its company, and a parent key
 * must name an existing menu unless it is empty or "ROOT". Companies that the company repository
 * flags as templates get a fresh GUID in TemplateId on insert, and SelectByTemplateId finds menus
 * by that value.
 */
using Domain.Classes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain.Interfaces;
using Infra.Context;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.EntityFrameworkCore;
using Domain.Notify;

namespace Infra.Repositories
{
    public class PublishMenuRepository : IPublishMenuRepository
    {
        protected readonly ModelContext _context;
        protected readonly INotifier _notifier;
        protected readonly ICompanyRepository _companyRepository;

        public PublishMenuRepository
        (
            ModelContext context,
            INotifier notifier,
            ICompanyRepository companyRepository
        )
        {
            _context = context;
            _notifier = notifier;
            _companyRepository = companyRepository;
        }

        /// <summary>
        /// Rejects a key the company already uses, then checks that any parent exists in the same
        /// company; either failure is reported to the notifier before returning. The parent test
        /// ignores case, so "root" or "Root" both count as top level, as do null and empty keys.
        /// </summary>
        public async Task<PublishMenu> Add(int companyId, PublishMenu publishMenu)
        {
            if (await SelectForKey(companyId, publishMenu.Key) != null)
            {
                _notifier.Handle(new Notification("Menu já existe para o ID " + publishMenu.Key));
                return null;
            }
            if (publishMenu.IsPresentation)
                publishMenu.Title = null;

            if (!string.IsNullOrEmpty(publishMenu.ParentMenuKey) && publishMenu.ParentMenuKey.ToUpper() != "ROOT")
            {
                if (await SelectForKey(companyId, publishMenu.ParentMenuKey) == null)
                {
                    _notifier.Handle(new Notification("Menu pai não encontrado para o ID " + publishMenu.ParentMenuKey));
                    return null;
                }
            }
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId))
                publishMenu.TemplateId = Guid.NewGuid().ToString();

            // A stub Company carrying only the id links the menu to its company without loading
            // that row; menu and profiles are then marked Added one by one and written in a single
            // save.
            publishMenu.Company = new Company { Id = companyId };
            _context.Entry(publishMenu).State = Microsoft.EntityFrameworkCore.EntityState.Added;
            publishMenu.Profiles?.ForEach(item => { _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Added; });
            await _context.SaveChangesAsync();
            return null;
        }

        /// <summary>
        /// The duplicate check and the stored company use publishMenu.Company.Id, while the parent
        /// key is looked up in companyIdCopyFrom, the company being copied from.
        /// </summary>
        public async Task<PublishMenu> AddByTemplate(int companyIdCopyFrom, PublishMenu publishMenu)
        {
            if (await SelectForKey(publishMenu.Company.Id, publishMenu.Key) != null)
            {
                _notifier.Handle(new Notification("Menu já existe para o ID " + publishMenu.Key));
                return null;
            }
            if (publishMenu.IsPresentation)
                publishMenu.Title = null;

            if (!string.IsNullOrEmpty(publishMenu.ParentMenuKey) && publishMenu.ParentMenuKey.ToUpper() != "ROOT")
            {
                if (await SelectForKey(companyIdCopyFrom, publishMenu.ParentMenuKey) == null)
                {
                    _notifier.Handle(new Notification("Menu pai não encontrado para o ID " + publishMenu.ParentMenuKey));
                    return null;
                }
            }
            if (_companyRepository.CheckIfCompanyIsTemplateRepository(publishMenu.Company.Id))
                publishMenu.TemplateId = Guid.NewGuid().ToString();

            publishMenu.Company = new Company { Id = publishMenu.Company.Id };
            _context.Entry(publishMenu).State = Microsoft.EntityFrameworkCore.EntityState.Added;
            publishMenu.Profiles?.ForEach(item => { _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Added; });
            await _context.SaveChangesAsync();
            return null;
        }

        /// <summary>
        /// Replaces the company's whole menu set: every existing menu and its profiles are deleted,
        /// then each item in publishMenuList is inserted with the target company. The old rows come
        /// from SelectAll and are untracked, so they are attached by marking them Deleted.
        /// </summary>
        public async Task<bool> Update(int companyId, List<PublishMenu> publishMenuList)
        {
            // Profile rows are deleted and saved before their menus, so the menu deletes run only
            // after the rows that point at them are gone.
            var publishMenuOrinal = await SelectAll(companyId);
            foreach (var item in publishMenuOrinal)
               item.Profiles?.ForEach(c => { _context.Entry(c).State = Microsoft.EntityFrameworkCore.EntityState.Deleted; });
            if (publishMenuOrinal != null)
                await _context.SaveChangesAsync();

            foreach (var item in publishMenuOrinal)
                _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Deleted;

            if (publishMenuOrinal != null)
                await _context.SaveChangesAsync();

            // New rows are only marked Added inside the loop; a single save at the end writes all
            // of them.
            foreach (var item in publishMenuList)
            {
                item.Company = new Company { Id = companyId };
                if (_companyRepository.CheckIfCompanyIsTemplateRepository(companyId))
                    item.TemplateId = Guid.NewGuid().ToString();
                if (item.IsPresentation)
                    item.Title = null;
                item.Profiles?.ForEach(item => { _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Added; });

                _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Added;
            }
            await _context.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Updates the menu found by key in the given company and returns null when none matches.
        /// Marking the entry Modified writes every column from publishMenu, so Id and TemplateId
        /// are copied from the stored row first to keep that row's identity and template link.
        /// </summary>
        public async Task<PublishMenu> Update(int companyId, PublishMenu publishMenu)
        {
            if (!string.IsNullOrEmpty(publishMenu.Key) && await SelectForKey(companyId, publishMenu.Key) == null)
                return null;

            var originalMenu = await SelectForKey(companyId, publishMenu.Key);
            if (originalMenu == null)
                return null;

            publishMenu.Id = originalMenu.Id;
            publishMenu.Company = new Company { Id = companyId };
            publishMenu.TemplateId = originalMenu.TemplateId;
            if (publishMenu.IsPresentation)
                publishMenu.Title = null;

            // Profiles are swapped rather than merged: all stored profile rows are deleted and the
            // incoming ones inserted in the same save.
            originalMenu.Profiles?.ForEach(item => { _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Deleted; });
            publishMenu.Profiles?.ForEach(item => { _context.Entry(item).State = Microsoft.EntityFrameworkCore.EntityState.Added; });
            _context.Entry(publishMenu).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            await _context.SaveChangesAsync();
            return publishMenu;
        }

        public async Task<IEnumerable<PublishMenu>> SelectAll(int companyId)
        {
            return await _context.PublishMenu.Where(c => c.Company.Id == companyId).Include(c => c.Profiles).ThenInclude(c => c.Profile).Include(c => c.Presentation).AsNoTracking().ToListAsync();
        }

        public async Task<PublishMenu> SelectForId(int companyId, int id)
        {
            return await _context.PublishMenu.Where(c => c.Company.Id == companyId && c.Id == id).Include(c => c.Profiles).ThenInclude(c => c.Profile).Include(c => c.Presentation).AsNoTracking().FirstOrDefaultAsync();
        }

        public async Task<PublishMenu> SelectForKey(int companyId, string key)
        {
            return await _context.PublishMenu.Where(c => c.Company.Id == companyId && c.Key == key).Include(c => c.Profiles).ThenInclude(c => c.Profile).Include(c => c.Presentation).AsNoTracking().FirstOrDefaultAsync();
        }

        /// <summary>
        /// Returns menus that have no profiles at all along with menus linked to ProfileId. For
        /// example, with menu A unrestricted, B linked to profile 3 and C linked only to profile 5,
        /// asking for profile 3 returns A and B.
        /// </summary>
        public async Task<IEnumerable<PublishMenu>> SelectForProfile(int companyId, int ProfileId)
        {
            return await _context.PublishMenu.Where(c => c.Company.Id == companyId && (!c.Profiles.Any() || c.Profiles.Where(x => x.Profile.Id == ProfileId).Any())).Include(c => c.Profiles).ThenInclude(c => c.Profile).Include(c => c.Presentation).AsNoTracking().ToListAsync();
        }

        public async Task<IEnumerable<PublishMenu>> SelectByPresentationId(int companyId, int PresentationId)
        {
            // Unlike the other reads, this one loads only the profile link rows, not their Profile
            // or the Presentation.
            return await _context.PublishMenu.Where(c => c.Company.Id == companyId && c.Presentation.Id == PresentationId).Include(c => c.Profiles).AsNoTracking().ToListAsync();
        }

        public IEnumerable<PublishMenu> SelectToCopy(int companyId)
        {
            return _context.PublishMenu.Where(c => c.Company.Id == companyId).Include(c => c.Presentation).Include(c => c.Profiles).ThenInclude(c => c.Profile).AsNoTracking().ToList();
        }

        /// <summary>
        /// A null or empty template id returns null without querying; a match comes back without
        /// any related data loaded.
        /// </summary>
        public PublishMenu SelectByTemplateId(int companyId, string templateId)
        {
            if (string.IsNullOrEmpty(templateId))
                return null;
            return _context.PublishMenu.Where(c => c.Company.Id == companyId && c.TemplateId == templateId).AsNoTracking().FirstOrDefault();
        }
    }
}
