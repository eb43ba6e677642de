using System;
using System.Globalization;
using Domain.Services;

namespace Domain.Classes
{
    /// <summary>
    /// Validates short-lived login tokens and reports failures through the notifier.
    /// </summary>
    public class TokenAnalysis : BaseService, Interfaces.ITokenAnalysis
    {
        public TokenAnalysis( Interfaces.INotifier notifier) : base(notifier)
        {
        }

        /// <summary>
        /// Decrypts the token into space-separated parts: the login first, then the date and time.
        /// Returns the login when the token is valid, or an empty string after notifying otherwise.
        /// </summary>
        public string Analysis(byte[] token, int language)
        {
            //validar data e hora com o token repassado
            var culture = new CultureInfo("en-US");
            var strValues = Cryptography.Crypto.Decrypt(token);

            var vetorValues = strValues.Split(' ');


            // Accepts 3 to 5 parts; with 4 or 5 parts only parts 1 to 3 form the date, and any
            // fifth part is ignored.
            if (vetorValues.Length < 3 || vetorValues.Length > 5)
            {
                Notify(Util.TranslateMessages.Translate("Dados do token inválidos", language));
                return string.Empty;
            }

            var login = vetorValues[0];
            string strDate;

            if(vetorValues.Length == 3)
            {
                // For example, "jdoe 05/10/2023 14:30:00" gives the date text "05/10/2023
                // 14:30:00".
                strDate = vetorValues[1] + " " + vetorValues[2];
            } else
            {
                strDate = vetorValues[1] + " " + vetorValues[2] + " " + vetorValues[3];
            }


            //valida se o token é válido por dois minutos ( depois de gerar o token com sucesso, o usuário tem 2 minutos para efetuar o login
            if (DateTime.TryParse(strDate, culture, DateTimeStyles.None, out DateTime date))
                // iso valida se o token esta expirado
                if(date >= DateTime.Now.Subtract(new TimeSpan(0,2,0)))
                {
                    return login;
                }
                else
                {
                    Notify(Util.TranslateMessages.Translate("Token Expirado!", language));
                    return string.Empty;
                }

            // Reached only when the date cannot be parsed.
            Notify(Util.TranslateMessages.Translate("Token Inválido!", language));
            return string.Empty;
        }
    }
}
