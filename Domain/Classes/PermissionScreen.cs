using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// CRUD permission flags for a screen, with a nested submenu tree.
    /// </summary>
    public class PermissionScreen : Entity
    {
        /// <summary>
        /// Screen's URL
        /// </summary>
        public Screen Screen { get; set; }

        /// <summary>
        /// The user has permission to create
        /// </summary>
        public bool CanCreate { get; set; }
        /// <summary>
        /// The user has permission to edit
        /// </summary>
        public bool CanEdit { get; set; }

        /// <summary>
        /// The user has permission to delete
        /// </summary>
        public bool CanDelete { get; set; }

        /// <summary>
        /// The user has read permission
        /// </summary>
        public bool CanRead { get; set; }

        /// <summary>
        /// List with submenu options
        /// </summary>
        public List<PermissionScreen> SubMenu { get; set; }
    }
}
