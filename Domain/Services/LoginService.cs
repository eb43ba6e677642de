/*
 * Checks login credentials and builds the navigation menu a user may see. ValidUser runs three
 * repository checks in order and reports the first failure through the inherited Notify with a
 * translated message. It reports nothing when all checks pass, so callers read the notifier rather
 * than a return value. GetUserLogin loads the user, replaces the requested language with the
 * user's stored one, and rebuilds user.Profile.Menu from the profile's access permissions in menu
 * order. Add passes a login record to the login repository.
 */
using Domain.Classes;
using Domain.Interfaces;
using Util;

namespace Domain.Services
{
    public class LoginService : BaseService, ILoginService
    {
        private readonly IUserRepository _userRepository;
        private readonly ILoginRepository _loginRepository;
        private readonly IAccessPermissionRepository _accessPermissionRepository;

        /// <summary>
        /// The notifier goes to BaseService, and every message this class reports goes through
        /// Notify.
        /// </summary>
        public LoginService(
            IUserRepository userRepository,
            ILoginRepository loginRepository,
            INotifier notifier,
            IAccessPermissionRepository accessPermissionRepository
        ) : base(notifier)
        {
            _userRepository = userRepository;
            _loginRepository = loginRepository;
            _accessPermissionRepository = accessPermissionRepository;
        }

        public void ValidUser(string userName, string password, int language)
        {
            // The order matters here. A wrong password is reported before a blocked user or an
            // inactive company, and at most one message is raised per call.
            if (!_userRepository.ValidUser(userName, password))
            {
                Notify(TranslateMessages.Translate("Usuário e/ou senha inválido(s)!", language));
                return;
            }
            if (!_userRepository.AccessReleased(userName))
            {
                Notify(TranslateMessages.Translate("Usuário bloqueado, favor entrar em contato com o administrador!", language));
                return;
            }
            if (!_userRepository.UserCompanyActive(userName))
            {
                Notify(TranslateMessages.Translate("Empresa inativa, favor entrar em contato com o administrador!", language));
                return;
            }
        }
        public async Task<User> GetUserLogin(string username, int language)
        {
            User user = _userRepository.SelectForUsernameOrEmail(username);
            if (user == null)
            {
                // An unknown name or email raises a notification and returns null, and no menu is
                // built.
                Notify("Usuário ou senha inválido!");
                return null;
            }
            else
            {
                // The language argument is replaced by the user's stored preference.
                language = user.Preferences.Language.Id;
                user.Profile.Menu = new Menu();
                user.Profile.Menu.MenuItems = new List<MenuItem>();

                List<MenuItem> menuItems = new List<MenuItem>();
                // Tracks the ids already placed in the menu, including every submenu id of a
                // placed item, so a permission for a submenu entry is not shown again as a
                // top-level item. Example: Reports (order 1) with submenu ids 10 and 11 is placed
                // first and records 10 and 11 here, so the later permission for item 10 is
                // skipped.
                List<MenuItem> menuItemValidDuplicated = new List<MenuItem>();

                // Items named exactly Template are never placed, and every other permission is
                // visited in ascending MenuItem.Order.
                foreach (AccessPermission access in user.Profile.AccessPermissions.OrderBy(c => c.MenuItem.Order))
                {
                    if (!access.MenuItem.Name.Equals("Template"))
                    {
                        if (access.PermissionRules?.Count > 0)
                        {
                            // FirstOrDefault yields null when no READ rule exists; the item is
                            // then left out as if its READ rule were off.
                            var accessRead = access.PermissionRules.Where(c => c.Rule.ToUpper() == "READ").FirstOrDefault();
                            // A top-level item needs a READ rule, matched ignoring case, whose
                            // Status is true, and its id must not be placed yet.
                            if (accessRead?.Status == true && !menuItemValidDuplicated.Exists(c => c.Id == access.MenuItem.Id))
                            {
                                List<MenuItem> subMenuItens = new List<MenuItem>();
                                foreach (MenuItem subMenuItem in access.MenuItem?.Submenu?.OrderBy(c => c.Order))
                                {
                                    // Each submenu entry is looked up among the profile's own
                                    // permissions; a submenu item with no matching permission
                                    // gives null here and is left out.
                                    var subMemuItemAccess = user.Profile.AccessPermissions.Where(c => c.MenuItem.Id == subMenuItem.Id).FirstOrDefault();
                                    // A submenu entry is shown when the profile's permission for
                                    // it has any rule with Status true, not only READ.
                                    if (subMemuItemAccess?.PermissionRules.Exists(c => c.Status) == true)
                                    {
                                        subMenuItens.Add(new MenuItem
                                        {
                                            Id = subMenuItem.Id,
                                            URL = subMenuItem.URL,
                                            Icon = subMenuItem.Icon,
                                            Order = subMenuItem.Order,
                                            Controller = subMenuItem.Controller,
                                            Name = TranslateMessages.Translate(subMenuItem.Name, language)
                                        });
                                    }
                                }

                                // All submenu ids are recorded before the parent is added, whether
                                // or not they are shown.
                                access.MenuItem?.Submenu?.ForEach(c => { menuItemValidDuplicated.Add(new MenuItem { Id = c.Id }); });

                                // A parent is added only if it has at least one visible submenu
                                // entry or a URL of its own. Otherwise it is dropped, but its
                                // submenu ids stay recorded.
                                if (subMenuItens?.Count > 0 || !string.IsNullOrEmpty(access.MenuItem.URL))
                                {
                                    var newMenuItem = new MenuItem
                                    {
                                        Id = access.MenuItem.Id,
                                        URL = access.MenuItem.URL,
                                        Icon = access.MenuItem.Icon,
                                        Order = access.MenuItem.Order,
                                        Controller = access.MenuItem.Controller,
                                        Name = TranslateMessages.Translate(access.MenuItem.Name, language),
                                        Submenu = subMenuItens
                                    };
                                    menuItemValidDuplicated.Add(newMenuItem);
                                    menuItems.Add(newMenuItem);
                                }
                            }
                        }
                        // An item named Builder gets a second pass here when its READ check failed
                        // or it had no rules, as long as the first block did not already place it.
                        // It is then built from its submenu permissions, so a Builder with no READ
                        // rule can still appear.
                        if (access.MenuItem.Name.Equals("Builder") && !menuItemValidDuplicated.Exists(c => c.Id == access.MenuItem.Id))
                        {
                            List<MenuItem> subMenuItens = new List<MenuItem>();
                            foreach (MenuItem subMenuItem in access.MenuItem?.Submenu?.OrderBy(c => c.Order))
                            {
                                var subMemuItemAccess = user.Profile.AccessPermissions.Where(c => c.MenuItem.Id == subMenuItem.Id).FirstOrDefault();

                                if (subMemuItemAccess?.PermissionRules.Exists(c => c.Status) == true)
                                {
                                    subMenuItens.Add(new MenuItem
                                    {
                                        Id = subMenuItem.Id,
                                        URL = subMenuItem.URL,
                                        Icon = subMenuItem.Icon,
                                        Order = subMenuItem.Order,
                                        Controller = subMenuItem.Controller,
                                        Name = TranslateMessages.Translate(subMenuItem.Name, language),
                                    });
                                }
                            }

                            access.MenuItem?.Submenu?.ForEach(c => { menuItemValidDuplicated.Add(new MenuItem { Id = c.Id }); });

                            if (subMenuItens?.Count > 0 || !string.IsNullOrEmpty(access.MenuItem.URL))
                            {
                                var newMenuItem = new MenuItem
                                {
                                    Id = access.MenuItem.Id,
                                    URL = access.MenuItem.URL,
                                    Icon = access.MenuItem.Icon,
                                    Order = access.MenuItem.Order,
                                    Controller = access.MenuItem.Controller,
                                    Name = TranslateMessages.Translate(access.MenuItem.Name, language),
                                    Submenu = subMenuItens
                                };
                                menuItemValidDuplicated.Add(newMenuItem);
                                menuItems.Add(newMenuItem);
                            }
                        }
                    }
                }
                // Replaces the empty menu set up above with the assembled list, and the user is
                // returned with this menu.
                user.Profile.Menu.MenuItems = menuItems;
            }
            return user;
        }
        /// <summary>
        /// Passes the login to the repository and returns the repository's result.
        /// </summary>
        public async Task<Login> Add(Login login)
        {
            return await _loginRepository.Add(login);
        }
    }
}
