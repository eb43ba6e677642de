using System;

namespace Domain.Classes
{
    /// <summary>
    /// A password-change link issued to a user; Acessed is an int, not a bool.
    /// </summary>
    public class LinkChangePassword : Entity
    {
        /// <summary>
        /// Link generated with the key for password change.
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// User's id who requested the change.
        /// </summary>
        public User User { get; set; }

        /// <summary>
        /// Date the link was generated.
        /// </summary>
        public DateTime GenerationDate { get; set; }

        /// <summary>
        /// Indicates if the link has been used.
        /// </summary>
        public int Acessed { get; set; }

        /// <summary>
        /// Date the link was used.
        /// </summary>
        public DateTime AccessDate { get; set; }
    }
}
