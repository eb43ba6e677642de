using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// Links one menu item to the permission rules that apply to it.
    /// </summary>
    public class AccessPermission : Entity
    {
        /// <summary>
        /// Menu item.
        /// </summary>
        public MenuItem MenuItem { get; set; }

        /// <summary>
        /// Permission rules ids
        /// </summary>
        public List<PermissionRule> PermissionRules { get; set; }
    }
}
