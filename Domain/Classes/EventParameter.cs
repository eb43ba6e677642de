using System.Collections.Generic;

namespace Domain.Classes
{
    /// <summary>
    /// A query parameter of an event type, of kind START or EXACT, with translated names.
    /// </summary>
    public class EventParameter : Entity
    {
        /// <summary>
        /// Type of the API query parameter: START | EXACT
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Parameter's PT-BR name.
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// Paramerter translations. If there is no translation for the required language, the code will use the original name field. A parameter does not necessarily need to have a translation in all languages.
        /// </summary>
        public List<EventParameterTranslation> TranslatedName { get; set; }
    }
}
