using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A company menu node published for profiles; nodes link to their parent through
    /// ParentMenuKey, not through an object reference.
    /// </summary>
    public class PublishMenu : Entity
    {
        /// <summary>
        /// Menu's company
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// Menu's title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Menu's key
        /// </summary>
        public string Key { get; set; }
        /// <summary>
        /// Indicates the menu's sequency
        /// </summary>
        public int MenuSequence { get; set; }

        /// <summary>
        /// Indicates wether the menu is a container
        /// </summary>
        public bool IsCreateSubmenuItem { get; set; }
        /// <summary>
        /// Indicates wether the menu is a leaf
        /// </summary>
        public bool IsPresentation { get; set; }
        /// <summary>
        /// VUE related
        /// </summary>
        public bool IsLeaf { get; set; }
        /// <summary>
        /// VUE related
        /// </summary>
        public bool Selectable { get; set; }
        /// <summary>
        /// Menu's presentation
        /// </summary>
        public Presentation Presentation { get; set; }

        /// <summary>
        /// Indicates the menu's parent menu key
        /// </summary>
        public string ParentMenuKey { get; set; }

        /// <summary>
        /// Id of template
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// Profiles that will be have access to the menu.
        /// </summary>
        public List<PublishMenuProfile> Profiles { get; set; }
    }
}
