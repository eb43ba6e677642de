using Cryptography;

namespace Domain.Classes
{
    /// <summary>
    /// Tenant company: its data connection, SMTP settings for e-mail notifications, AI limits and
    /// template flags.
    /// </summary>
    public class Company : Entity
    {
        /// <summary>
        /// Company Name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Company CNPJ
        /// </summary>
        public string Cnpj { get; set; }

        /// <summary>
        /// Tipo de WMS que realiza a integração de banco de dados
        /// </summary>
        public string WMSType { get; set; }

        /// <summary>
        /// Connection string of the company
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Status of company
        /// </summary>
        public bool Status { get; private set; }

        /// <summary>
        /// SMTP do servidor de email
        /// </summary>
        public string Smtp { get; set; }

        /// <summary>
        /// Email que será usado para envio dos emails
        /// </summary>
        public string SmtpEmail { get; set; }

        /// <summary>
        /// Senha do email
        /// </summary>
        public string SmtpPassword { get; set; }

        /// <summary>
        /// Porta do servidor de email
        /// </summary>
        public int SmtpPort { get; set; }

        /// <summary>
        /// Tls do servidot de email
        /// </summary>
        public bool Tls { get; set; }

        /// <summary>
        /// Ssl das notificações por email
        /// </summary>
        public bool Ssl { get; set; }

        /// <summary>
        /// Indicates whether the company is an AI system administrator.
        /// </summary>
        public bool IsAiSystemAdministrator { get; set; }
        /// <summary>
        /// Indicates whether the company is a repository company for Notifications, Presentation, Query, AccessPermission and Menu templates.
        /// </summary>
        public bool IsTemplateRepositoryCompany { get; set; }

        /// <summary>
        /// AI company extension
        /// </summary>
        public AICompanyExtension AICompanyExtension { get; set; }

        /// <summary>
        /// Token WMS authentication
        /// </summary>
        public string TokenWmsAuthentication { get; set; }

        /// <summary>
        /// Every constructor gives the company a default AI extension with a cost limit of 1000 and
        /// a warning at 70 percent, that is at a cost of 700.
        /// </summary>
        public Company()
        {
            AICompanyExtension = new AICompanyExtension()
            {
                QueryProcessingCostLimit = 1000,
                QueryCostWarningPercentage = 70

            };

        }

        public Company(string name, string connectionString, bool status, string cnpj)
        {
            this.Id = 0;
            Name = name;
            this.Cnpj = cnpj;
            // The connection string is stored only in encrypted form; null or empty input becomes
            // an empty string, and nothing is encrypted.
            ConnectionString = string.IsNullOrEmpty(connectionString) ? string.Empty : CryptoAndDecrypto.Encrypt(connectionString);
            Status = status;
            AICompanyExtension = new AICompanyExtension()
            {
                QueryProcessingCostLimit = 1000,
                QueryCostWarningPercentage = 70

            };

        }

        public Company(string name, string cnpj, string connectionString, bool status, string smtp, string smtpEmail, string smtpPassword, int smtpPort, bool tls, bool ssl)
        {
            Name = name;
            this.Cnpj = cnpj;
            ConnectionString = string.IsNullOrEmpty(connectionString) ? string.Empty : CryptoAndDecrypto.Encrypt(connectionString);
            Status = status;
            Smtp = smtp;
            SmtpEmail = smtpEmail;
            // The SMTP password is stored encrypted in the same way as the connection string; null
            // or empty becomes an empty string.
            SmtpPassword = string.IsNullOrEmpty(smtpPassword) ? string.Empty : CryptoAndDecrypto.Encrypt(smtpPassword);
            SmtpPort = smtpPort;
            Tls = tls;
            Ssl = ssl;
            AICompanyExtension = new AICompanyExtension()
            {
                QueryProcessingCostLimit = 1000,
                QueryCostWarningPercentage = 70

            };

        }

        /// <summary>
        /// Construtor for template company
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cnpj"></param>
        /// <param name="wMSType"></param>
        public Company(string name, string cnpj, string wMSType)
        {
            // Template companies have no connection string, are active, send mail through port 587
            // with TLS and SSL, and get an SMTP password that is assigned as given, without
            // encryption.
            Name = name;
            Cnpj = cnpj;
            WMSType = wMSType;
            ConnectionString = null;
            Status = true;
            Smtp = "smtp.office365.com";
            SmtpEmail = "systems@company.example";
            SmtpPassword = "ENCRYPTED_SMTP_PASSWORD_PLACEHOLDER";
            SmtpPort = 587;
            Tls = true;
            Ssl = true;
            IsAiSystemAdministrator = false;
            IsTemplateRepositoryCompany = false;
            AICompanyExtension = new AICompanyExtension()
            {
                QueryProcessingCostLimit = 1000,
                QueryCostWarningPercentage = 70

            };
        }

        public void ChangeStatus(bool status)
        {
            Status = status;
        }

        /// <summary>
        /// Returns the plain connection string, or an empty string when none is stored, so Decrypt
        /// never sees an empty value.
        /// </summary>
        public string GetConnectionStringDecrypt()
        {
            if (!string.IsNullOrEmpty(ConnectionString))
                return CryptoAndDecrypto.Decrypt(ConnectionString);

            return string.Empty;
        }

        /// <summary>
        /// Returns the plain SMTP password, or an empty string when none is stored.
        /// </summary>
        public string GetSmtpPasswordDecrypt()
        {
            if (!string.IsNullOrEmpty(SmtpPassword))
                return CryptoAndDecrypto.Decrypt(SmtpPassword);

            return string.Empty;
        }

    }
}
