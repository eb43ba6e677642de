/*
 * Describes a company's visual theme: a name, two logo images stored as raw bytes, and a string
 * value for each interface area, such as header, menu, text and footer.
 */
namespace Domain.Classes
{
    public class Theme : Entity
    {
        public string Name { get; set; }
        public byte[] MiniatureLogo { get; set; }
        public byte[] ExpandedLogo { get; set; }
        public string Header { get; set; }
        public string Menu { get; set; }
        public string MenuItems { get; set; }
        public string Background { get; set; }
        public string Content { get; set; }
        public string Text { get; set; }
        public string Primary { get; set; }
        public string TableCard { get; set; }
        public string Active { get; set; }
        public string Footer { get; set; }
        public Company Company { get; set; }
    }
}
