/*
 * Looks up a localized message by key in the Messages resources, choosing the culture from a
 * numeric language code.
 */
using Message;
using System.Globalization;
using System.Resources;

namespace Util
{
    public static class TranslateMessages
    {
        public static string Translate(string key, int language)
        {
            string lang = "";
            // Codes 1 to 5 map to pt-BR, en-US, de-DE, fr-FR and es-ES; any other code, including
            // 0, falls back to pt-BR.
            switch (language)
            {
                case 1:
                    lang = "pt-BR";
                    break;
                case 2:
                    lang = "en-US";
                    break;
                case 3:
                    lang = "de-DE";
                    break;
                case 4:
                    lang = "fr-FR";
                    break;
                case 5:
                    lang = "es-ES";
                    break;
                default:
                    lang = "pt-BR";
                    break;
            }

            ResourceManager resourceManager = new ResourceManager(typeof(Messages));
            var msg = resourceManager.GetString(key, new CultureInfo(lang));

            // A missing or empty resource returns the key itself.
            if (!string.IsNullOrEmpty(msg))
            {
                return msg;
            }
            else
            {
                return key;
            }
        }
    }
}
