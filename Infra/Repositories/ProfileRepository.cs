/*
 * Reads and writes profiles with their access permissions and permission rules through one Entity
 * Framework context, mostly filtered by a company id. Writes set each entity's tracking state by
 * hand and then save once: Add inserts the whole graph as new rows, and Update overwrites it in
 * place. The Create methods build a profile from permission sets fetched through the access
 * permission repository and pass it to Add, which resets each permission and rule key so the
 * fetched entries are stored as fresh copies. Reads are untracked, and SelectForId returns a
 * rebuilt profile with translated menu names.
 */
namespace Infra.Repositories
{
    using Infra.Context;
    using Domain.Interfaces;
    using Domain.Classes;
    using Microsoft.EntityFrameworkCore;
    using global::Util;

    public class ProfileRepository : IProfileRepository
    {
        protected readonly Infra.Context.ModelContext _context;
        /// <summary>
        /// Supplies the stored permission sets that the Create methods copy into new profiles.
        /// </summary>
        private readonly IAccessPermissionRepository accessPermissionRepository;

        public ProfileRepository(Infra.Context.ModelContext context, IAccessPermissionRepository accessPermissionRepository)
        {
            _context = context;
            this.accessPermissionRepository = accessPermissionRepository;
        }

        /// <summary>
        /// idCompany is used only when the profile has no company; if no company has that id,
        /// Company stays null. Permissions and rules are inserted as new rows for this profile,
        /// whatever keys they arrived with.
        /// </summary>
        public async Task<Profile> Add(Profile profile, int idCompany) 
        {
            if (profile.Company == null)
            {
                profile.Company = _context
                    .Company
                    .Where(c => c.Id == idCompany)
                    .FirstOrDefault();
            }

            _context.Entry(profile).State = Microsoft.EntityFrameworkCore.EntityState.Added;

            foreach (var access in profile.AccessPermissions)
            {
                // Zeroing the key makes Entity Framework treat the permission as unsaved, so the
                // database assigns a new key instead of reusing the key of the entry it was copied
                // from.
                access.Id = 0;

                // A list whose first entry is null is treated as having no rules; a null entry
                // further on is dropped, since Entry and the save cannot take a null rule.
                if(access.PermissionRules != null && access.PermissionRules.Count > 0 && access.PermissionRules[0] == null)
                {
                    access.PermissionRules = new List<PermissionRule>();
                }
                access.PermissionRules?.RemoveAll(c => c == null);

                foreach (var rules in access.PermissionRules)
                {
                    if (rules != null)
                    {
                        rules.Id = 0;
                    }
                }

                foreach (var rules in access.PermissionRules)
                {
                    _context.Entry(rules).State = Microsoft.EntityFrameworkCore.EntityState.Added;
                }
                _context.Entry(access).State = Microsoft.EntityFrameworkCore.EntityState.Added;
            }
            // One save writes the profile, its permissions and its rules together, and the
            // returned profile carries the keys the database generated.
            await _context.SaveChangesAsync();
            return profile;
        }

        /// <summary>
        /// Loads the company's profiles with permissions and their rules, untracked, so changes to
        /// the results do not affect later saves on this context.
        /// </summary>
        public async Task<IEnumerable<Profile>> SelectAll(int idCompany)
        {
            return await _context.Profile
                .Include(c => c.Company)
                .Include(c => c.AccessPermissions).ThenInclude(c => c.PermissionRules)
                .Where(c => c.Company.Id == idCompany).AsNoTracking()
                .Include(c => c.AccessPermissions)
                .ToListAsync();
        }

        /// <summary>
        /// Returns a query that has not run yet, across every company, so callers can add filters
        /// before it executes; rules are not loaded.
        /// </summary>
        public IQueryable<Profile> SelectAllWithDependencies()
        {
            return _context
                .Profile
                .AsNoTracking()
                .Include(c => c.AccessPermissions)
                .AsQueryable();
        }

        /// <summary>
        /// Runs at once for one company and, unlike SelectAll, loads permissions without their
        /// rules.
        /// </summary>
        public IEnumerable<Profile> SelectAllWithDependencies(int idCompany)
        {
            return _context
                .Profile
                .AsNoTracking()
                .Where(c => c.Company.Id == idCompany)
                .Include(c => c.AccessPermissions)
                .ToList();
        }

        /// <summary>
        /// Filtering on both id and company returns null for a profile that belongs to another
        /// company.
        /// </summary>
        public async Task<Profile> SelectForId(int id, int idCompany, int idLanguage)
        {
            var profile = await _context
                .Profile
                .AsNoTracking()
                .Include(c => c.Company)
                .Include(c => c.AccessPermissions)
                .ThenInclude(c => c.MenuItem)
                .Include(c => c.AccessPermissions)
                .ThenInclude(c => c.PermissionRules)
                .Where(c => c.Id == id && c.Company.Id == idCompany)
                .FirstOrDefaultAsync();
            if (profile == null)
            {
                return null;
            }

            // A fresh profile is built rather than returning the loaded one.
            Profile newProfile = new Profile()
            {
                Description = profile.Description,
                Id = profile.Id,
                Name = profile.Name
            };

            newProfile.Company = new Company();
            newProfile.Company = profile.Company;

            newProfile.Menu = new Menu();
            newProfile.Menu = profile.Menu;
            newProfile.AccessPermissions = new List<AccessPermission>();
            // Permissions come out sorted by their menu item's Order, and the menu item with URL
            // "companies" is left out of the result.
            foreach (var access in profile.AccessPermissions.OrderBy(c => c.MenuItem.Order))
            {
                if (access.MenuItem.URL != "companies")
                {
                    AccessPermission newAccess = new AccessPermission();
                    newAccess.MenuItem = new MenuItem();
                    // This translates the name on the loaded menu item for display; Update attaches
                    // menu items unchanged, so the translated name is never saved.
                    access.MenuItem.Name = TranslateMessages.Translate(access.MenuItem.Name, idLanguage);
                    newAccess.MenuItem = access.MenuItem;
                    newAccess.PermissionRules = new List<PermissionRule>();

                    // Rules are picked by name, so the result lists them as Create, Read, Update,
                    // Delete whatever order they were stored in.
                    var createRule = access.PermissionRules.Where(c => c.Rule == "Create").FirstOrDefault();
                    var readRule = access.PermissionRules.Where(c => c.Rule == "Read").FirstOrDefault();
                    var updateRule = access.PermissionRules.Where(c => c.Rule == "Update").FirstOrDefault();
                    var deleteRule = access.PermissionRules.Where(c => c.Rule == "Delete").FirstOrDefault();

                    // A permission with no Create rule is dropped from the result entirely, even
                    // if it has other rules.
                    if (createRule != null)
                    {
                        newAccess.PermissionRules.Add(createRule);
                        newAccess.PermissionRules.Add(readRule);
                        newAccess.PermissionRules.Add(updateRule);
                        newAccess.PermissionRules.Add(deleteRule);

                        newAccess.Id = access.Id;
                        newProfile.AccessPermissions.Add(newAccess);
                    }

                }

            }

            return newProfile;
        }

        /// <summary>
        /// As in Add, idCompany only fills a missing company. Permissions and rules must already
        /// exist with their stored keys, because they are marked Modified rather than Added.
        /// </summary>
        public async Task<Profile> Update(Profile profile, int idCompany)
        {
            if (profile.Company == null)
            {
                profile.Company = _context
                    .Company
                    .Where(c => c.Id == idCompany)
                    .FirstOrDefault();
            }

            // Marking the profile, its permissions and rules Modified makes Entity Framework write
            // every column of them, so callers must send complete objects. Menu items and submenus
            // are shared by every profile and carry translated names here: they are attached
            // unchanged and never written.
            _context.Entry(profile).State = Microsoft.EntityFrameworkCore.EntityState.Modified;

            foreach (var access in profile.AccessPermissions)
            {
                _context.Entry(access).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                _context.Entry(access.MenuItem).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;

                // A menu item without submenus is skipped here. When submenus are present, they
                // are attached unchanged for the same reason as the menu item.
                if(access.MenuItem.Submenu != null)
                {
                    foreach(var submenu in access.MenuItem.Submenu)
                    {
                        _context.Entry(submenu).State = Microsoft.EntityFrameworkCore.EntityState.Unchanged;
                    }
                }
                foreach (var rules in access.PermissionRules)
                {
                    _context.Entry(rules).State = Microsoft.EntityFrameworkCore.EntityState.Modified;

                }
            }
            await _context.SaveChangesAsync();
            return profile;
        }

        /// <summary>
        /// Builds a profile named Admin that holds every permission from the builder or non-builder
        /// set, chosen by isAdvancedBuilder; Add then stores them as new rows.
        /// </summary>
        public async Task<Profile> CreateAdminProfile(int companyId, bool isAdvancedBuilder = false)
        {
            List<AccessPermission> accessPermission;
            if (isAdvancedBuilder)
            {
                accessPermission = await accessPermissionRepository.SelectAllAccessWithBuilder();
            }
            else
            {
                accessPermission = await accessPermissionRepository.SelectAllAccessWithoutBuilder();
            }

            Profile profile = new Profile();
            // Only the id is set. Add sees a non-null company and does not look it up.
            profile.Company = new Company() { Id = companyId };
            profile.AccessPermissions = accessPermission;
            profile.Name = "Admin";
            profile.Description = "Admin Profile";

            return await Add(profile, companyId);
        }

        /// <summary>
        /// Works like CreateAdminProfile with isAdvancedBuilder true, but names the profile
        /// Builder.
        /// </summary>
        public async Task<Profile> CreateBuilderProfile(int companyId)
        {
            var accessPermission = await accessPermissionRepository.SelectAllAccessWithBuilder();
            Profile profile = new Profile();
            profile.Company = new Company() { Id = companyId };
            profile.AccessPermissions = accessPermission;
            profile.Name = "Builder";
            profile.Description = "Builder Profile";

            return await Add(profile, companyId);
        }

        /// <summary>
        /// Each incoming permission is matched to stored permissions by menu item name and takes
        /// the stored menu item object. If several stored entries share the name, the last one
        /// wins; if none match, the incoming menu item is kept.
        /// </summary>
        public async Task<Profile> CreateCustomProfiles(Profile profile, int idCompany)
        {
            var allAccessPermissions = await accessPermissionRepository.SelectAllAccess();
            foreach (AccessPermission accessPermission in profile.AccessPermissions)
            {
                foreach (AccessPermission storedPermission in allAccessPermissions)
                {
                    if (accessPermission.MenuItem.Name.Equals(storedPermission.MenuItem.Name))
                    {
                        accessPermission.MenuItem = storedPermission.MenuItem;
                    }
                }
            }

            // Any company already on the profile is replaced by the given id.
            profile.Company = new Company() { Id = idCompany };

            return await Add(profile, idCompany);
        }


    }
}
