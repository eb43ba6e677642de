using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// An entity that an event type can track, with names translated per language.
    /// </summary>
    public class EventEntity : Entity
    {
        /// <summary>
        /// Code that identifies the entity in the API requests.
        /// </summary>
        public string EntityCode { get; set; }
        /// <summary>
        /// PT-BR language name.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Entity translations. If there is no translation for the required language, the code will use the original name field. An entity does not necessarily need to have a translation in all languages.
        /// </summary>
        public List<EventEntityTranslation> TranslatedName { get; set; }

    }
}
