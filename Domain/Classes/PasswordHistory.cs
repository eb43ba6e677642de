using System;

namespace Domain.Classes
{
    /// <summary>
    /// A past encrypted password of a user, used with BlockPasswordRepeat.
    /// </summary>
    public class PasswordHistory : Entity
    {
        /// <summary>
        /// Code of User.
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// Password encrypted in the history.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Loan Date History.
        /// </summary>
        public DateTime ChangeDate { get; set; }
    }
}
