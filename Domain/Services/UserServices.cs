/*
 * Handles user accounts: creating users with an emailed provisional password, editing profile
 * fields, avatar, status and theme, changing passwords and sending password-change links. Each
 * public method checks its input or the user's existence first. Problems are reported through the
 * inherited Notify, usually with text translated by TranslateMessages, and the method returns
 * early instead of throwing. All outgoing mail goes through SendMail, which builds an encrypted
 * token, embeds it in the change-password URL and sends with the company's SMTP settings.
 * SendLinkByEmail and ReSendManuallyEmail record the link sent; UpdatePassword later reads that
 * record and its Acessed counter to decide whether the new password is accepted.
 */
using System.Linq;
using System.Threading.Tasks;
using Cryptography;
using Domain.Classes;
using Domain.Interfaces;
using Domain.Validation;
using Microsoft.Extensions.Configuration;
using FluentValidation;
using FluentValidation.Internal;
using System;
using Util.DTO;
using Util;

namespace Domain.Services
{
    public class UserServices : BaseService, IUserServices
    {
        private readonly IUserRepository _userRepository;
        private readonly IThemeRepository _themeRepository;
        private readonly ILinkChangePasswordRepository _linkChangePasswordRepository;
        private readonly IEmailLayoutRepository _emailLayoutRepository;
        private readonly ICompanyRepository _companyRepository;
        /// <summary>
        /// The same notifier instance is also handed to the base constructor.
        /// </summary>
        private readonly INotifier notifier;
        /// <summary>
        /// Read only by SendMail for the AwsSes key pair; the null-conditional reads there yield
        /// null keys when no configuration is supplied.
        /// </summary>
        private readonly IConfiguration _configuration;

        public UserServices(IUserRepository userRepository, IThemeRepository themeRepository,
            ICompanyRepository companyRepository, INotifier notifier, ILinkChangePasswordRepository linkChangePassword, IEmailLayoutRepository emailLayout, IConfiguration configuration) : base(notifier)
        {
            _userRepository = userRepository;
            _themeRepository = themeRepository;
            _linkChangePasswordRepository = linkChangePassword;
            _emailLayoutRepository = emailLayout;
            _companyRepository = companyRepository;     
            _configuration = configuration;
            this.notifier = notifier;
        }

        /// <summary>
        /// Returns the user in most outcomes, including failed validation, a duplicate, missing
        /// SMTP settings and failed email or save, so callers must check the notifier. Only a
        /// missing company yields null.
        /// </summary>
        public async Task<User> Add(User user, int language, int idCompany, int idProfile, int idTheme)
        {
            if(!PerfomValidation(new UserValidation(), user))
            {
                return user;
            }
            // Username and email are lowered and trimmed before the duplicate check, so " Admin "
            // and "admin" count as the same username.
            user.UserName = user.UserName.ToLower().Trim();
            user.Email = user.Email.ToLower().Trim();
            // Blocks on the search result; a match on either username or email, compared in lower
            // case, rejects the new user.
            if (_userRepository.Search(c => c.UserName.ToLower() == user.UserName.ToLower() || c.Email.ToLower() == user.Email.ToLower()).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuário ja cadastrado!", language));
                return user;
            }

            // The provisional password is a new GUID in "n" format, 32 hex digits without hyphens.
            // The same plain text is handed to FirstAccess and placed in the email.
            string pass = Guid.NewGuid().ToString("n");
            user.FirstAccess(pass);

            // The company is looked up before anything is saved, so a missing company ends the
            // call with nothing stored.
            var company = await _companyRepository.SelectForId(idCompany);
            if (company == null)
            {
                Notify(TranslateMessages.Translate("Empresa não localizada", language));
                return null;
            }

            user.Company = company;
            user.Preferences.Theme = _themeRepository.SelectForId(idTheme).Result;

            // Without an SMTP host or sender address no email can be sent, so the method returns
            // before saving the user.
            if (String.IsNullOrEmpty(user.Company.Smtp) || String.IsNullOrEmpty(user.Company.SmtpEmail))
            {
                Notify(TranslateMessages.Translate("A empresa não possui configuração de e-mail cadastrado", language));
                return user;
            }

            try
            {
                // SelectBy is read with a null-conditional, so a missing layout leaves body null.
                // The first Replace then throws, and the catch below reports it as a send error.
                var body = _emailLayoutRepository.SelectBy("provisional-password", language)?.HtmlBody;
                body = body.Replace("{user}", user.Name);
                body = body.Replace("{username}", user.UserName);
                body = body.Replace("{email}", user.Email);
                body = body.Replace("{provisoryPassword}", pass);

                // An empty url makes SendMail send the filled layout as it is. The email language
                // comes from the user's preferences, not from the language argument.
                SendMail(user, "", user.Preferences.Language.Id, body, "sub_new_user");
            }
            catch (Exception e)
            {
                // Exception text containing "Recipient addresses" is treated as a bad destination
                // address and gets a specific message; any other exception is reported with its
                // own text.
                if (e.Message.Contains("Recipient addresses"))
                    Notify("Não foi possível enviar o e-mail com a senha provisória do usuário. Verifique se o e-mail informado existe e se está correto!");
                else
                    Notify("Ocorreu um erro ao enviar senha: " + e.Message);
            }

            try
            {
                // Saving runs after the email attempt whether or not sending succeeded, so a user
                // can be stored without having received the provisional password.
                await _userRepository.Add(user);
            }
            catch (Exception e)
            {
                Notify("Ocorreu um erro ao cadastrar o usuário: " + e.Message);
            }

            return user;
        }

        /// <summary>
        /// Saves the incoming user as given, except that the avatar is copied from the stored
        /// record, so avatar changes go only through UpdateAvatar.
        /// </summary>
        public async Task Update(User user, int language)
        {
            if(!PerfomValidation(new UserValidation(), user))
            {
                return;
            }
            if (!_userRepository.Search(c => c.Id == user.Id).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return;
            }
            // A second search loads the stored row; the first search only checks that it exists.
            User storedUser = _userRepository.Search(c => c.Id == user.Id).Result.First();
            user.ChangeAvantar(storedUser.Avatar);
            await _userRepository.Update(user);
        }

        /// <summary>
        /// Copies the editable fields onto the stored entity instead of saving the incoming object,
        /// so any field not listed here keeps its stored value.
        /// </summary>
        public async Task UpdateDTO(User user, int language)
        {
            if (!PerfomValidation(new UserValidation(), user))
            {
                return;
            }
            if (!_userRepository.Search(c => c.Id == user.Id).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return;
            }
            User OldUser = _userRepository.SelectForId(user.Id).Result;

            // The company is reloaded from the stored user's company id, so the incoming user's
            // Company is not used.
            var company = await _companyRepository.SelectForId(OldUser.Company.Id);

            OldUser.Name = user.Name;
            OldUser.Email = user.Email;
            OldUser.Phone = user.Phone;
            OldUser.UserName = user.UserName;
            OldUser.WmsUser = user.WmsUser;
            OldUser.Status = user.Status;
            OldUser.IsChangePassword = user.IsChangePassword;
            OldUser.PasswordExpirationTime = user.PasswordExpirationTime;
            OldUser.BlockPasswordRepeat = user.BlockPasswordRepeat;
            OldUser.WmsUser = user.WmsUser;
            OldUser.Profile = user.Profile;
            OldUser.ListIdCompany = user.ListIdCompany;
            OldUser.DisclaimerTermsCondition = user.DisclaimerTermsCondition;
            OldUser.Company = company;
            // A changed theme is written through UpdateTheme, a separate repository call made
            // before the main update. The user's preference language id is passed as its message
            // language.
            if (OldUser.Preferences.Theme.Id != user.Preferences.Theme.Id)
            {
                await UpdateTheme(OldUser.Id, user.Preferences.Theme.Id, user.Preferences.Language.Id);
            }
            await _userRepository.Update(OldUser);
        }

        /// <summary>
        /// Changes only name, email, phone, username and WmsUser, leaving profile, status, password
        /// settings and company as stored.
        /// </summary>
        public async Task UpdateSimpleUser(User user, int language)
        {
            if (!PerfomValidation(new UserValidation(), user))
            {
                return;
            }
            if (!_userRepository.Search(c => c.Id == user.Id).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return;
            }
            User OldUser = _userRepository.SelectForId(user.Id).Result;

            OldUser.Name = user.Name;
            OldUser.Email = user.Email;
            OldUser.Phone = user.Phone;
            OldUser.UserName = user.UserName;
            OldUser.WmsUser = user.WmsUser;
            await _userRepository.Update(OldUser);
        }

        /// <summary>
        /// Checks that the user exists, then loads the user with dependencies before replacing the
        /// avatar bytes.
        /// </summary>
        public async Task UpdateAvatar(byte[] image, int userId, int language)
        {
            if (!_userRepository.Search(c => c.Id == userId).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return;
            }
            User user = await _userRepository.SelectForIdWithDependencies(userId);
            user.ChangeAvantar(image);
            await _userRepository.Update(user);
        }

        /// <summary>
        /// Returns null only when the user is missing. Rejected passwords return the unchanged user
        /// with a notification, so callers must check the notifier.
        /// </summary>
        public async Task<User> UpdatePassword(int userId, string password, int language)
        {
            if (!_userRepository.Search(c => c.Id == userId).Result.Any())
            {
                Notify(TranslateMessages.Translate(TranslateMessages.Translate("Usuario_nao_localizado", language), language));
                return null;
            }
            User user = await _userRepository.SelectForIdWithDependencies(userId);

            
            // Having no link record for the user means a direct change: the password is set
            // without the counter or history checks below.
            var linkChangePassword = _linkChangePasswordRepository.SelectForUserId(userId);
            if(linkChangePassword.Result == null)
            {
                user.ChangePasswordEncrypted(password);
                return await _userRepository.Update(user);
            }

            // The link's Acessed counter must be 2 or less, so 0, 1 and 2 pass while 3 or more is
            // reported as an expired link. This method only reads the counter.
            if (linkChangePassword.Result.Acessed <= 2)
            {
                // Starts true, so users whose BlockPasswordRepeat is never skip the history check;
                // for everyone else, ValidPasswordHistory decides whether the password was used
                // before.
                bool passwordIsValid = true;

                //Verifica se já existe esta senha registrada para este usuário
                if (user.BlockPasswordRepeat != BlockPasswordRepeat.never)
                    passwordIsValid = _userRepository.ValidPasswordHistory(user, password);

                if (passwordIsValid)
                {
                    user.ChangePasswordEncrypted(password);
                    return await _userRepository.Update(user);
                }
                else
                {
                    Notify(TranslateMessages.Translate("Senha_repetida", language));
                }
            }
            else
            {
                Notify(TranslateMessages.Translate("Link_expirado", language));
            }
            return user;
        }

        /// <summary>
        /// Emails a change-password link and records it with Acessed 0 so that UpdatePassword can
        /// check it later. Returns the encrypted token, or null when the user is missing or sending
        /// fails.
        /// </summary>
        public async Task<byte[]> SendLinkByEmail(string email, string url, int language)
        {
            // Valor padrão é 1
            if (language == 0)
                language = 1;
            
            if (!_userRepository.Search(c => c.Email == email).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return null;
            }

            var user = await _userRepository.SelectForEmailWithDependencies(email);
            try
            {
                var body = _emailLayoutRepository.SelectBy("change-password", language)?.HtmlBody;
                body = body.Replace("{user}", user.Name);

                // The link record is added only after SendMail returns, so a failed send leaves no
                // record behind.
                byte[] token = SendMail(user, url, language, body, "Corpo_Email_Esqueci_senha");
                LinkChangePassword link = new LinkChangePassword();
                link.Link = url;
                link.GenerationDate = DateTime.Now;
                link.User = user;
                link.Acessed = 0;
                await _linkChangePasswordRepository.Add(link);

                return token;
            }
            catch (Exception e)
            {
                if (e.Message.Contains("Recipient addresses"))
                    Notify("Não foi possível enviar o e-mail com a senha provisória do usuário. Verifique se o e-mail informado existe e se está correto!");
                else
                    Notify("Ocorreu um erro ao enviar senha: " + e.Message);

                return null;
            }            
        }

        /// <summary>
        /// Chooses by IsChangePassword: users still on a provisional password get a fresh one, and
        /// all others get a change-password link, as in SendLinkByEmail.
        /// </summary>
        public async Task<bool> ReSendManuallyEmail(string email, string url, int language)
        {
            if (!_userRepository.Search(c => c.Email == email).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return false;
            }

            try
            {
                var user = await _userRepository.SelectForEmailWithDependencies(email);
                // Envia senha provisória
                if (user.IsChangePassword == true)
                {
                    // A new provisional password is generated on each resend.
                    var pass = Guid.NewGuid().ToString("n");

                    var body = _emailLayoutRepository.SelectBy("provisional-password", language)?.HtmlBody;

                    body = body.Replace("{user}", user.Name);
                    body = body.Replace("{username}", user.UserName);
                    body = body.Replace("{email}", user.Email);
                    body = body.Replace("{provisoryPassword}", pass);

                    SendMail(user, "", language, body, "sub_new_user");
                    // FirstAccess and the save both come after SendMail, so a failed send leaves
                    // the stored user unchanged.
                    user.FirstAccess(pass);
                    await _userRepository.Update(user);

                    return true;
                }

                // Envia link para alteração de senha do usuário
                var linkBody = _emailLayoutRepository.SelectBy("change-password", language)?.HtmlBody;

                linkBody = linkBody.Replace("{user}", user.Name);

                SendMail(user, url, language, linkBody, "Corpo_Email_Esqueci_senha");

                LinkChangePassword link = new LinkChangePassword();
                link.Link = url;
                link.GenerationDate = DateTime.Now;
                link.User = user;
                link.Acessed = 0;
                await _linkChangePasswordRepository.Add(link);

                return true;
            }
            catch (Exception e)
            {
                if (e.Message.Contains("Recipient addresses"))
                    Notify("Não foi possível enviar o e-mail com a senha provisória do usuário. Verifique se o e-mail informado existe e se está correto!");
                else
                    Notify("Ocorreu um erro ao enviar senha: " + e.Message);

                return false;
            }
        }

        /// <summary>
        /// Builds the token by encrypting the user id, a hyphen and the current local time as text;
        /// user 42, for example, gives "42-" followed by the time. The same token is returned to
        /// the caller.
        /// </summary>
        private byte[] SendMail(User user, string url, int language, string body, string subject)
        {
            byte[] token = Cryptography.Crypto.Encrypt(user.Id + "-" + DateTime.Now.ToString());
            string emailBody = "";
            // With no url, body is sent as given. With a url, the {url_reset} placeholder in body
            // is replaced by url + "/login/change-password/" + the Base64 token, with "/" and "="
            // written as %2F and %3D so the token fits in one path segment.
            if (string.IsNullOrEmpty(url))
            {
                emailBody = body;
            }
            else
            {
                emailBody = TranslateMessages.Translate(body, language) + " " + url + "/login/change-password/" + Convert.ToBase64String(token).Replace("/", "%2F").Replace("=", "%3D");
                // Alteração de senha provisória
                emailBody = body.Replace("{url_reset}", url + "/login/change-password/" + Convert.ToBase64String(token).Replace("/", "%2F").Replace("=", "%3D"));
            }

            // Sender and SMTP settings come from the user's company, and the stored SMTP password
            // is decrypted here. Exceptions from sending are not caught in this method; the
            // callers wrap SendMail in their own try blocks.
            Util.Email.Email.SendEmail(new EmailDto()
            {
                FromEmail = user.Company.SmtpEmail,
                ToEmail = user.Email,
                Subject = TranslateMessages.Translate(subject, language),
                Body = emailBody,
                awsAccessKeyId = _configuration?["AwsSes:AwsAccessKeyId"],
                awsSecretAccessKey = _configuration?["AwsSes:AwsSecretAccessKey"],

                SmtpConfig = new SmtpConfigDto()
                {
                    Smtp = user.Company.Smtp,
                    Email = user.Company.SmtpEmail,
                    Password = CryptoAndDecrypto.Decrypt(user.Company.SmtpPassword),
                    Port = user.Company.SmtpPort
                }
            });

            return token;
        }

        /// <summary>
        /// Loads the user with dependencies and passes the flag to ChangeStatus before saving.
        /// </summary>
        public async Task UpdateStatus(bool status, int userId, int language)
        {
            if (!_userRepository.Search(c => c.Id == userId).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return;
            }
            User user = await _userRepository.SelectForIdWithDependencies(userId);
            user.ChangeStatus(status);
            await _userRepository.Update(user);
        }

        /// <summary>
        /// Checks both that the user exists and that the theme exists before handing the write to
        /// the repository's UpdateTheme.
        /// </summary>
        public async Task UpdateTheme(int userId, int themeId, int language)
        {
            if (!_userRepository.Search(c => c.Id == userId).Result.Any())
            {
                Notify(TranslateMessages.Translate("Usuario_nao_localizado", language));
                return;
            }
            Theme theme = await _themeRepository.SelectForId(themeId);
            if (theme == null)
            {
                Notify("Tema não localizado");
                return;
            }
            await _userRepository.UpdateTheme(userId, themeId);
        }

    }

}
