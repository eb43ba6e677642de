using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A WMS API event of type DIRECTION or TRACK, together with the entities and parameters it
    /// supports.
    /// </summary>
    public class EventType : Entity
    {
        /// <summary>
        /// Type of the event( DIRECTION/TRACK )
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Name of the event in ApiWms
        /// </summary>
        public string ApiName { get; set; }

        /// <summary>
        /// PT-BR name of the event-type
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Event type translations. If there is no translation for the required language, the code will use the original name field. An entity type does not necessarily need to have a translation in all languages.
        /// </summary>
        public List<EventTypeTranslation> TranslatedName { get; set; }

        /// <summary>
        /// List of available entities for the event-type.
        /// </summary>
        public List<EventEntity> Entities { get; set; }

        /// <summary>
        /// List of available query parameters for the event-type.
        /// </summary>
        public List<EventParameter> Parameters { get; set; }
    }
}
