using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A menu entry; Submenu nests further items, and Order sets its position on screen.
    /// </summary>
    public class MenuItem : Entity
    {
        /// <summary>
        /// Item Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The URL to the page on the client.
        /// </summary>
        public string Controller { get; set; }

        /// <summary>
        /// The order of item on the screen.
        /// </summary>
        public int Order { get; set; }

        /// <summary>
        /// Icon for human identification.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// URL of the API
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// List of Submenu
        /// </summary>
        public List<MenuItem> Submenu { get; set; }
    }
}
