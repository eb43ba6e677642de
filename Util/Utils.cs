/*
 * Reads one boolean flag, Configuration:AiOnFenletoCloud, from app configuration, defaulting to
 * false.
 */
using Microsoft.Extensions.Configuration;

namespace Util
{
    public static class Utils
    {
        #region Configuração
        public class Configuration
        {
            public Configuration(IConfiguration configuration)
            {
                if (configuration == null)
                {
                    AiOnFenletoCloud = false;
                    return;
                }

                // bool.Parse throws on a missing value or text such as yes, and the catch turns
                // both into false; true or false in any letter case parse normally.
                try
                {
                    var configurationClase = configuration.GetSection("Configuration");

                    AiOnFenletoCloud = bool.Parse(configurationClase.GetSection("AiOnFenletoCloud").Value);
                }
                catch
                {
                    AiOnFenletoCloud = false;
                }
            }
            public bool AiOnFenletoCloud { get; set; }
        }
        #endregion
    }
}
