/*
 * Holds a user's side menu setting along with their chosen theme and language.
 */
namespace Domain.Classes
{
    public class Preferences : Entity
    {
        public string SideMenu { get; set; }
        public Theme Theme { get; set; }
        public Language Language { get; set; }
    }
}
