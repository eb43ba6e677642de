using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A menu is a list of menu items.
    /// </summary>
    public class Menu : Entity
    {
        /// <summary>
        /// List of MenuItems
        /// </summary>
        public List<MenuItem> MenuItems { get; set; }
    }
}
