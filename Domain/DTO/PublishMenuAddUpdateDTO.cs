/*
 * Input for adding or updating a publish menu item: title, key, order, node flags, an optional
 * presentation id and a list of profile ids.
 */
using System.Collections.Generic;

namespace Domain.DTO
{
    public class PublishMenuAddUpdateDTO
    {
        public string Title { get; set; }
        public string Key { get; set; }
        public int MenuSequence { get; set; }
        public bool IsCreateSubmenuItem { get; set; }
        public bool IsPresentation { get; set; }
        public bool IsLeaf { get; set; }
        public bool Selectable { get; set; }
        public int? PresentationId { get; set; }
        public List<int> Profiles { get; set; }
    }
}
