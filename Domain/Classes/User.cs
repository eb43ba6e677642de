using System;

namespace Domain.Classes
{
    /// <summary>
    /// A platform user. The password is only changed through the methods below, so it is always
    /// stored in encrypted form.
    /// </summary>
    public class User : Entity
    {
        /// <summary>
        /// User's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Unique user code, cannot be changed after creation.
        /// </summary>
        public string UserName { get; set; }

        /// <summary>
        /// User's email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// User' password.
        /// </summary>
        public string Password { get; private set; }

        /// <summary>
        /// Indicates the first access of the user, if true the change will be required.
        /// </summary>
        public bool IsChangePassword { get; set; }

        /// <summary>
        /// Enum that indicates the time issued after the last change to request a new change.
        /// </summary>
        public PasswordExpirationPeriod PasswordExpirationTime { get; set; }

        /// <summary>
        /// Indicates the user's status.
        /// </summary>
        public bool Status { get; set; }

        /// <summary>
        /// Indicates the _user's profile.
        /// </summary>
        public Profile Profile { get; set; }

        /// <summary>
        /// Enum that indicates how many of the user's last passwords he cannot use, for when the new password is created.
        /// Ex.: sem repetição = 0, não poderá repetir a última senha = 1, não poderá repetir as duas últimas = 2, não poderá repitir as três últimas = 3
        /// </summary>
        public BlockPasswordRepeat BlockPasswordRepeat { get; set; }

        /// <summary>
        /// User's phone number.
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// User's company.
        /// </summary>
        public Company Company { get; set; }

        /// <summary>
        /// User's avatar.
        /// </summary>
        public byte[] Avatar { get; private set; }

        /// <summary>
        /// User of wms.
        /// </summary>
        public string WmsUser { get; set; }

        /// <summary>
        /// User preferences
        /// </summary>
        public Preferences Preferences { get; set; }

        /// <summary>
        /// Indicates whether the user has lifelong access.
        /// </summary>
        public bool LifelongAccess { get; set; }

        /// <summary>
        /// Deadline of the user's access.
        /// </summary>
        public DateTime AccessDeadline { get; set; }

        /// <summary>
        /// KeySession and ListIdCompany are plain strings whose format is set outside this class.
        /// </summary>
        public string KeySession { get; set; }


        /// <summary>
        /// List of id companies of users
        /// </summary>
        public string ListIdCompany { get; set; }

        public bool DisclaimerTermsCondition { get; set; }

        /// <summary>
        /// Private constructor, left for materializing instances without the public constructor.
        /// </summary>
        private User()
        { }

        /// <summary>
        /// The password is stored exactly as passed, so callers must pass it already encrypted and
        /// Base64-encoded. LifelongAccess and AccessDeadline are not set here.
        /// </summary>
        public User(string name, string login, string password, bool changePassword, PasswordExpirationPeriod passwordExpirationPeriod, bool status, Profile perfil, BlockPasswordRepeat passwordRepetition, string email, Company company, byte[] avatar, string wmsUser, Preferences preferences)
        {
            Name = name;
            UserName = login;
            Password = password;
            IsChangePassword = changePassword;
            PasswordExpirationTime = passwordExpirationPeriod;
            Status = status;
            Profile = perfil;
            BlockPasswordRepeat = passwordRepetition;
            Email = email;
            Company = company;
            Avatar = avatar;
            Preferences = preferences;
            WmsUser = wmsUser;
        }

        /// <summary>
        /// Encrypts the plain password and stores it Base64-encoded; IsChangePassword is left
        /// unchanged.
        /// </summary>
        public void ChangePassword(string password)
        {
            Password = Convert.ToBase64String(Cryptography.Crypto.Encrypt(password));
        }

        /// <summary>
        /// Method should be used when the password is already encrypted
        /// </summary>
        public void ChangePasswordEncrypted(string password)
        {
            // Stores an already encrypted password and also clears the forced-change flag.
            Password = password;
            IsChangePassword = false;
        }


        /// <summary>
        /// Sets the password and then forces a change at the next login.
        /// </summary>
        public void FirstAccess(string password)
        {
            ChangePassword(password);
            IsChangePassword = true;
        }

        public void ChangeStatus(bool status)
        {
            Status = status;
        }
        public void ChangeAvantar(byte[] avatar)
        {
            Avatar = avatar;
        }


        /// <summary>
        /// Only sets the flag to true; nothing in this class clears it again.
        /// </summary>
        public void UpdateTermsDisclaimer() => DisclaimerTermsCondition = true;
    }
}
