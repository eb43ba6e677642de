/*
 * Declares a synchronous resend of a logged notification e-mail to the given addressees, using the
 * supplied connection string.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface ILogNotificarionsService
    {
        Notifications ResendEmail(int idCompany, int id, List<string> addresseeEmails, string connectionString);
    }
}
