/*
 * Turns menu and access data into lists of AccessPermission objects for menus. SelectAll starts
 * from a profile's stored access rows and filters them by company flags and profile name, puts
 * group items' submenus in their place, and can translate names. The three SelectAllAccess methods
 * walk every MenuItem and differ only in which controllers they leave out. Each of these four
 * methods returns new AccessPermission objects that copy menu fields and carry Create, Read,
 * Update and Delete rules set to true. SelectForIdProfile instead returns the stored permissions,
 * and the flag helpers and ListOfNotAllowedPermissions feed SelectAll's filters.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Util;

namespace Infra.Repositories
{
    public class AccessPermissionRepository : IAccessPermissionRepository
    {
        protected readonly ModelContext _context;

        public AccessPermissionRepository(ModelContext context)
        {
            _context = context;
        }

        #region PUBLIC
        /// <summary>
        /// Builds a flat, de-duplicated menu for the user: access rows arrive in menu order, are
        /// filtered, groups are replaced by their submenus, and names are translated last.
        /// </summary>
        public async Task<List<AccessPermission>> SelectAll(User user, int languageId, int idCompany)
        {
            // Each flag is computed once per call and holds for the whole loop. The admin test is
            // a substring match, so a profile named "CompanyAdmin" also counts as admin.
            bool isAiSystemAdministrator = IsAiSystemAdministrator(idCompany);
            bool isTemplateRepository = IsCompanyTemplateRepository(idCompany);
            bool isAdminProfile = user.Profile.Name.Contains("Admin");

            List<AccessPermission> permissionsNew = new List<AccessPermission>();
            // Joins Access with MenuItem only to sort by the menu's Order, and EF Core passes the
            // interpolated profile id as a parameter. Access rows with no PermissionRules are
            // dropped before the loop.
            var access = await _context.Access.FromSqlInterpolated($"select a.* from \"Access\" a,\"MenuItem\" m  where a.\"ProfileId\"={user.Profile.Id} and m.\"Id\" = a.\"MenuItemId\" order by m.\"Order\"")
                .AsNoTracking().Include(c => c.MenuItem).ThenInclude(c => c.Submenu).Include(c => c.PermissionRules).Where(c => c.PermissionRules.Count > 0).ToListAsync();

            foreach (AccessPermission item in access)
            {
                // Items are keyed by Name, so the first row in menu order wins and later rows with
                // the same name are ignored.
                if (permissionsNew.Where(c => c.MenuItem.Name == item.MenuItem.Name).ToList().Count == 0)
                {
                    // Three exclusions: Company, Builder and AdvancedBuilder controllers unless
                    // the company is an AI system administrator; the "Template" item unless the
                    // company is a template repository; and DataSource unless the profile is an
                    // admin.
                    if ((!isAiSystemAdministrator && ListOfNotAllowedPermissions().Contains(item.MenuItem.Controller))
                        || (!isTemplateRepository && item.MenuItem.Name.Equals("Template"))
                        || ((!isAdminProfile) && item.MenuItem.Controller == "DataSource"))
                    {
                        continue;
                    }
                    
                    // An item with no URL is treated as a group. Its allowed submenu entries are
                    // added in its place, and the group itself never enters the result.
                    if (string.IsNullOrEmpty(item.MenuItem.URL))
                    {
                        foreach (var subItem in item.MenuItem.Submenu)
                        {
                            // Submenu entries pass the same controller checks as the items
                            // above, so a restricted child inside a permitted group stays hidden.
                            if ((!isAiSystemAdministrator && ListOfNotAllowedPermissions().Contains(subItem.Controller))
                                || ((!isAdminProfile) && subItem.Controller == "DataSource"))
                            {
                                continue;
                            }
                            // Submenu entries share the same name-based duplicate check, so a
                            // child named like an earlier item is skipped.
                            if (permissionsNew.Where(c => c.MenuItem.Name == subItem.Name).ToList().Count == 0)
                            {
                                // The copied MenuItem carries no Id or Controller, so callers of
                                // SelectAll cannot match entries by id.
                                var newAccessSub = new AccessPermission
                                {
                                    MenuItem = new MenuItem { Name = subItem.Name, Icon = subItem.Icon, Order = subItem.Order, URL = subItem.URL },
                                    PermissionRules = new List<PermissionRule>() {
                                                            new PermissionRule{ Rule="Create", Status=true},
                                                            new PermissionRule{ Rule="Read", Status=true},
                                                            new PermissionRule{ Rule="Update", Status=true},
                                                            new PermissionRule{ Rule="Delete", Status=true}
                                                        }
                                };
                                permissionsNew.Add(newAccessSub);
                            }

                        }
                        // Skips the group item itself after its children have been added.
                        continue;
                    }

                    // The "companies" page depends on the user's own Company flag rather than on
                    // idCompany. Every other URL passes this check.
                    if ((item.MenuItem.URL == "companies" && user.Company.IsAiSystemAdministrator) || (item.MenuItem.URL != "companies"))
                    {
                        if (permissionsNew.Where(c => c.MenuItem.Name == item.MenuItem.Name).ToList().Count == 0)
                        {
                            var newAccess = new AccessPermission
                            {
                                MenuItem = new MenuItem { Name = item.MenuItem.Name, Icon = item.MenuItem.Icon, Order = item.MenuItem.Order, URL = item.MenuItem.URL },
                                PermissionRules = new List<PermissionRule>() {
                                                            new PermissionRule{ Rule="Create", Status=true},
                                                            new PermissionRule{ Rule="Read", Status=true},
                                                            new PermissionRule{ Rule="Update", Status=true},
                                                            new PermissionRule{ Rule="Delete", Status=true}
                                                        }
                            };
                            permissionsNew.Add(newAccess);
                        }
                    }
                }
            }

            // Language ids of 1 or below leave names as stored. Translation runs after
            // de-duplication, so duplicates were compared on the untranslated names.
            if (languageId > 1)
            {
                for (int i = 0; i < permissionsNew?.Count(); i++)
                {
                    permissionsNew[i].MenuItem.Name = TranslateMessages.Translate(permissionsNew[i].MenuItem.Name, languageId);
                }
            }

            return permissionsNew;
        }

        /// <summary>
        /// Returns every menu item with no filtering. Each item is followed directly by its submenu
        /// items, and entries are de-duplicated by Id.
        /// </summary>
        public async Task<List<AccessPermission>> SelectAllAccess()
        {
            List<AccessPermission> permissionsNew = new List<AccessPermission>();
            // The query loads all MenuItem rows, including ones that are also submenus, ordered by
            // Order.
            var menuItems = await _context.MenuItem.Include(c => c.Submenu).OrderBy(c => c.Order).ToListAsync();
            foreach (MenuItem menuItem in menuItems)
            {
                // Id-based de-duplication keeps an item at its first position. For example, if
                // item 5 is a submenu of item 2 and item 2 sorts first, item 5 appears right after
                // item 2 and is skipped when reached on its own.
                if (permissionsNew.Where(c => c.MenuItem.Id == menuItem.Id).ToList().Count == 0)
                {
                    var newAccess = new AccessPermission
                    {
                        MenuItem = new MenuItem { Id = menuItem.Id, Name = menuItem.Name, Icon = menuItem.Icon, Order = menuItem.Order, URL = menuItem.URL },
                        PermissionRules = new List<PermissionRule>() {
                                                            new PermissionRule{ Rule="Create", Status=true},
                                                            new PermissionRule{ Rule="Read", Status=true},
                                                            new PermissionRule{ Rule="Update", Status=true},
                                                            new PermissionRule{ Rule="Delete", Status=true}
                                                        }
                    };
                    permissionsNew.Add(newAccess);
                    // Submenus are added only when their parent is added for the first time.
                    foreach (MenuItem subMenu in menuItem.Submenu)
                    {
                        if (permissionsNew.Where(c => c.MenuItem.Id == subMenu.Id).ToList().Count == 0)
                        {
                            var newAccessSub= new AccessPermission
                            {
                                MenuItem = new MenuItem { Id = subMenu.Id, Name = subMenu.Name, Icon = subMenu.Icon, Order = subMenu.Order, URL = subMenu.URL },
                                PermissionRules = new List<PermissionRule>() {
                                                            new PermissionRule{ Rule="Create", Status=true},
                                                            new PermissionRule{ Rule="Read", Status=true},
                                                            new PermissionRule{ Rule="Update", Status=true},
                                                            new PermissionRule{ Rule="Delete", Status=true}
                                                        }
                            };
                            permissionsNew.Add(newAccessSub);

                        }
                    }
                }
            }
            return permissionsNew;
        }

        /// <summary>
        /// Works like SelectAllAccess but skips top-level items whose controller is in
        /// ListOfNotAllowedPermissions.
        /// </summary>
        public async Task<List<AccessPermission>> SelectAllAccessWithoutBuilder()
        {
            List<AccessPermission> permissionsNew = new List<AccessPermission>();
            var menuItems = await _context.MenuItem.Include(c => c.Submenu).OrderBy(c => c.Order).ToListAsync();
            foreach (MenuItem menuItem in menuItems)
            {
                // A null Controller is not in the list, so group items without a controller are
                // kept.
                if (!ListOfNotAllowedPermissions().Contains(menuItem.Controller))
                {
                    if (permissionsNew.Where(c => c.MenuItem.Id == menuItem.Id).ToList().Count == 0)
                        {
                            var newAccess = new AccessPermission
                            {
                                MenuItem = new MenuItem { Id = menuItem.Id, Name = menuItem.Name, Icon = menuItem.Icon, Order = menuItem.Order, URL = menuItem.URL },
                                PermissionRules = new List<PermissionRule>() {
                                                                new PermissionRule{ Rule="Create", Status=true},
                                                                new PermissionRule{ Rule="Read", Status=true},
                                                                new PermissionRule{ Rule="Update", Status=true},
                                                                new PermissionRule{ Rule="Delete", Status=true}
                                                            }
                            };
                            permissionsNew.Add(newAccess);
                            // Children of an allowed parent are not checked against the list. A
                            // restricted child still appears here, and it is also added on its own
                            // if the parent is skipped.
                            foreach (MenuItem subMenu in menuItem.Submenu)
                            {
                                if (permissionsNew.Where(c => c.MenuItem.Id == subMenu.Id).ToList().Count == 0)
                                {
                                    var newAccessSub = new AccessPermission
                                    {
                                        MenuItem = new MenuItem { Id = subMenu.Id, Name = subMenu.Name, Icon = subMenu.Icon, Order = subMenu.Order, URL = subMenu.URL },
                                        PermissionRules = new List<PermissionRule>() {
                                                                new PermissionRule{ Rule="Create", Status=true},
                                                                new PermissionRule{ Rule="Read", Status=true},
                                                                new PermissionRule{ Rule="Update", Status=true},
                                                                new PermissionRule{ Rule="Delete", Status=true}
                                                            }
                                    };
                                    permissionsNew.Add(newAccessSub);
                                }
                            }
                        }
                }
            }
            return permissionsNew;
        }

        /// <summary>
        /// Keeps the Builder and AdvancedBuilder entries and leaves out only Company and any item
        /// without a controller.
        /// </summary>
        public async Task<List<AccessPermission>> SelectAllAccessWithBuilder()
        {
            List<AccessPermission> permissionsNew = new List<AccessPermission>();
            var menuItems = await _context.MenuItem.Include(c => c.Submenu).OrderBy(c => c.Order).ToListAsync();
            foreach (MenuItem menuItem in menuItems)
            {
                // Items with a null Controller, such as URL-less groups, are dropped together with
                // the submenus that would have followed them. Those submenus can still appear when
                // reached as top-level items.
                if (menuItem.Controller != null && !menuItem.Controller.Equals("Company") && permissionsNew.Where(c => c.MenuItem.Id == menuItem.Id).ToList().Count == 0)
                {
                    var newAccess = new AccessPermission
                    {
                        MenuItem = new MenuItem { Id = menuItem.Id, Name = menuItem.Name, Icon = menuItem.Icon, Order = menuItem.Order, URL = menuItem.URL },
                        PermissionRules = new List<PermissionRule>() {
                                                            new PermissionRule{ Rule="Create", Status=true},
                                                            new PermissionRule{ Rule="Read", Status=true},
                                                            new PermissionRule{ Rule="Update", Status=true},
                                                            new PermissionRule{ Rule="Delete", Status=true}
                                                        }
                    };
                    permissionsNew.Add(newAccess);
                    foreach (MenuItem subMenu in menuItem.Submenu)
                    {
                        if (permissionsNew.Where(c => c.MenuItem.Id == subMenu.Id).ToList().Count == 0)
                        {
                            var newAccessSub = new AccessPermission
                            {
                                MenuItem = new MenuItem { Id = subMenu.Id, Name = subMenu.Name, Icon = subMenu.Icon, Order = subMenu.Order, URL = subMenu.URL },
                                PermissionRules = new List<PermissionRule>() {
                                                            new PermissionRule{ Rule="Create", Status=true},
                                                            new PermissionRule{ Rule="Read", Status=true},
                                                            new PermissionRule{ Rule="Update", Status=true},
                                                            new PermissionRule{ Rule="Delete", Status=true}
                                                        }
                            };
                            permissionsNew.Add(newAccessSub);
                        }
                    }
                }
            }
            return permissionsNew;
        }

        /// <summary>
        /// Loads the profile with its stored permissions, their menu items, submenus and rules, and
        /// orders the permissions by menu Order. Returns null when no profile has idProfile.
        /// </summary>
        public IEnumerable<AccessPermission> SelectForIdProfile(int idProfile)
        {
            return _context.Profile.Include(c => c.AccessPermissions).ThenInclude(c => c.MenuItem).ThenInclude(c => c.Submenu).Include(c => c.AccessPermissions).ThenInclude(c => c.PermissionRules).AsNoTracking().FirstOrDefaultAsync(c => c.Id == idProfile).Result?.AccessPermissions.OrderBy(c => c.MenuItem.Order);
        }

        /// <summary>
        /// True only when a Company row with this id has IsAiSystemAdministrator stored as '1'; the
        /// count is taken over the single-column query.
        /// </summary>
        public bool IsAiSystemAdministrator(int idCompany)
        {
            if (_context.Company.FromSqlInterpolated($"select a.\"Id\" from \"Company\" a where a.\"IsAiSystemAdministrator\"='1' and a.\"Id\" = {idCompany}").Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test as IsAiSystemAdministrator, applied to the IsTemplateRepositoryCompany column.
        /// </summary>
        public bool IsCompanyTemplateRepository(int idCompany)
        {
            if (_context.Company.FromSqlInterpolated($"select a.\"Id\" from \"Company\" a where a.\"IsTemplateRepositoryCompany\"='1' and a.\"Id\" = {idCompany}").Count() > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds a new list on each call. These controllers are hidden from companies that are not
        /// AI system administrators in SelectAll and are skipped at the top level in
        /// SelectAllAccessWithoutBuilder.
        /// </summary>
        public List<string> ListOfNotAllowedPermissions() => new() { "Company", "Builder", "AdvancedBuilder" };
        #endregion
    }
}
