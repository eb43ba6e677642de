using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A published menu tree, where SubMenu nests recursively and Level gives the depth.
    /// </summary>
    public class PublishedMenu : Entity
    {
        /// <summary>
        /// Submenu's name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Submenu's level
        /// </summary>
        public int Level { get; set; }
        /// <summary>
        /// List of submenu => Recursivity
        /// </summary>
        public List<PublishedMenu> SubMenu { get; set; }
        /// <summary>
        /// List of screens
        /// </summary>
        public List<PublishedScreen> Screens { get; set; }
    }
}
