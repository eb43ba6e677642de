/*
 * Records a single login attempt: the user, whether it succeeded, its date and time, and the
 * machine's address and name.
 */
using System;

namespace Domain.Classes
{
    public class Login
    {
        public int Id { get; private set; }
        public User User { get; private set; }
        public bool Success { get; private set; }
        public DateTime DateTimeLogin { get; private set; }
        public string IPMachine { get; private set; }
        public string NameMachine { get; private set; }
        /// <summary>
        /// Id always starts at zero, and because every setter is private, these values can change
        /// only from inside this class.
        /// </summary>
        public Login(User user, bool success, DateTime dateTimeLogin, string ipMachine, string nameMachine)
        {
            Id = 0;
            User = user;
            Success = success;
            DateTimeLogin = dateTimeLogin;
            IPMachine = ipMachine;
            NameMachine = nameMachine;
        }

        private Login()
        { }
    }
}
