/*
 * Stores fifteen e-mail layouts, five languages times three triggers, by walking a table of HTML
 * bodies. Rows are languages and columns follow the triggers array. Each body keeps brace
 * placeholders such as {user} and {url_reset} as literal text, and nothing here fills them. The
 * adds are awaited one after another.
 */
using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds one e-mail layout per language for each trigger the services read: the provisional
    /// password, the password reset link and the periodic notification.
    /// </summary>
    public class EmailLayoutStart
    {
        private readonly IEmailLayoutRepository emailLayoutRepository;

        public EmailLayoutStart(IEmailLayoutRepository emailLayoutRepository)
        {
            this.emailLayoutRepository = emailLayoutRepository;
        }

        public async Task Create()
        {
            // Row order must match the ids LanguageStart seeds, from 1 Português to 5 Español,
            // because row index plus one becomes the language id. Column order must match
            // triggers.
            string[][] layouts =
            {
                new[] { "<p>Olá {user},</p><p>Usuário: {username} ({email})</p><p>Senha provisória: {provisoryPassword}</p>", "<p>Para redefinir sua senha, {user}, acesse: <a href=\"{url_reset}\">{url_reset}</a></p>", "<p>{queryName}</p><p>{queryDescription}</p>" },
                new[] { "<p>Hello {user},</p><p>User: {username} ({email})</p><p>Provisional password: {provisoryPassword}</p>", "<p>To reset your password, {user}, open: <a href=\"{url_reset}\">{url_reset}</a></p>", "<p>{queryName}</p><p>{queryDescription}</p>" },
                new[] { "<p>Hallo {user},</p><p>Benutzer: {username} ({email})</p><p>Vorläufiges Passwort: {provisoryPassword}</p>", "<p>Um Ihr Passwort zurückzusetzen, {user}, öffnen Sie: <a href=\"{url_reset}\">{url_reset}</a></p>", "<p>{queryName}</p><p>{queryDescription}</p>" },
                new[] { "<p>Bonjour {user},</p><p>Utilisateur : {username} ({email})</p><p>Mot de passe provisoire : {provisoryPassword}</p>", "<p>Pour réinitialiser votre mot de passe, {user}, ouvrez : <a href=\"{url_reset}\">{url_reset}</a></p>", "<p>{queryName}</p><p>{queryDescription}</p>" },
                new[] { "<p>Hola {user},</p><p>Usuario: {username} ({email})</p><p>Contraseña provisional: {provisoryPassword}</p>", "<p>Para restablecer su contraseña, {user}, abra: <a href=\"{url_reset}\">{url_reset}</a></p>", "<p>{queryName}</p><p>{queryDescription}</p>" }
            };
            // Index i picks both the trigger name and the body column, so a new trigger needs a
            // matching column in every row, or layouts[language - 1][i] throws
            // IndexOutOfRangeException.
            string[] triggers = { "provisional-password", "change-password", "periodic" };

            // Language ids start at 1, so the row is language - 1. For example, language 2 reads
            // row 1, the English bodies.
            for (int language = 1; language <= layouts.Length; language++)
            {
                for (int i = 0; i < triggers.Length; i++)
                {
                    // The Language object carries only its Id, and its other fields are left at
                    // their defaults.
                    await emailLayoutRepository.Add(new EmailLayout
                    {
                        TriggerType = triggers[i],
                        EventType = "email",
                        Language = new Language { Id = language },
                        HtmlBody = layouts[language - 1][i]
                    });
                }
            }
        }
    }
}
