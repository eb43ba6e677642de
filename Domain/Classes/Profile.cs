using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A company role holding access permissions and a menu.
    /// </summary>
    public class Profile : Entity
    {
        /// <summary>
        /// Profile's name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Profile's description
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// Profile's company
        /// </summary>
        public Company Company { get; set; }
        /// <summary>
        /// Profile's access permissions
        /// </summary>
        public List<AccessPermission> AccessPermissions { get; set; }
        /// <summary>
        /// MENU
        /// </summary>
        public Menu Menu { get; set; }
    }
}
