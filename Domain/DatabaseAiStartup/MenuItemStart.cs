/*
 * Stores the menu as nine top-level items added one at a time. One of them, Builder, carries four
 * child items in its Submenu list and is added together with them. Every item is built by the Item
 * helper from a name, controller, URL, icon and order number.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds the menu; item names are message keys, translated when the menu is read.
    /// </summary>
    public class MenuItemStart
    {
        private readonly IMenuItemRepository menuItemRepository;

        public MenuItemStart(IMenuItemRepository menuItemRepository)
        {
            this.menuItemRepository = menuItemRepository;
        }

        public async Task Create()
        {
            await menuItemRepository.Add(Item("Início", "Home", "home", "home", 1));
            // Builder has a null URL, and only its four children carry one.
            var builder = Item("Builder", "Builder", null, "build", 2);
            // Order numbers run on across both levels. Builder is 2, its children are 3 to 6, and
            // the next top-level item continues at 7, which keeps the sequence 1 to 13 unbroken.
            builder.Submenu = new List<MenuItem>
            {
                Item("Consultas", "Query", "queries", "search", 3),
                Item("Apresentações", "Presentation", "presentations", "bar_chart", 4),
                Item("Dashboards", "Dashboard", "dashboards", "dashboard", 5),
                Item("Slideshows", "Slideshow", "slideshows", "slideshow", 6)
            };
            // The submenu is assigned before this Add, so the parent and its four children reach
            // the repository in one call.
            await menuItemRepository.Add(builder);
            await menuItemRepository.Add(Item("Fontes de dados", "DataSource", "data-sources", "storage", 7));
            await menuItemRepository.Add(Item("Notificações", "Notification", "notifications", "notifications", 8));
            await menuItemRepository.Add(Item("Menus publicados", "PublishMenu", "published-menus", "menu", 9));
            await menuItemRepository.Add(Item("Usuários", "User", "users", "person", 10));
            await menuItemRepository.Add(Item("Perfis", "Profile", "profiles", "group", 11));
            await menuItemRepository.Add(Item("Empresas", "Company", "companies", "business", 12));
            await menuItemRepository.Add(Item("Template", "Template", "templates", "content_copy", 13));
        }

        /// <summary>
        /// Sets only these five properties. Every other MenuItem property stays at its default,
        /// including Submenu for every item but Builder.
        /// </summary>
        private static MenuItem Item(string name, string controller, string url, string icon, int order) =>
            new MenuItem { Name = name, Controller = controller, URL = url, Icon = icon, Order = order };
    }
}
