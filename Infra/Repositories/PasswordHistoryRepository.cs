/*
 * Stores and reads per-user password history through an Entity Framework context. Callers can
 * check a new password against the user's recent entries and can record each password with a
 * timestamp. Reads are untracked.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories
{

    public class PasswordHistoryRepository: IPasswordHistoryRepository
    {
        protected readonly ModelContext _context;

        public PasswordHistoryRepository(ModelContext context)
        {
            _context = context;
        }

        public bool ValidPasswordHistory(User user, string password)
        {
            // Takes the newest BlockPasswordRepeat rows by descending Id, then compares them in
            // memory by plain string equality; true means no match. For example, a limit of 3 with
            // history ids 1 to 5 checks only ids 5, 4 and 3.
            return _context.PasswordHistory
                .AsNoTracking()
                .Where(c => c.User.Id == user.Id)
                .OrderByDescending(c => c.Id).Take(Convert.ToInt32(user.BlockPasswordRepeat))
                .ToList()
                .Where(d =>d.Password == password)
                .ToList()
                .Count == 0;
        }
        public async Task<User> Insert(User user)
        {
            var passwordHistory=new PasswordHistory();
            passwordHistory.User= user;
            passwordHistory.Password= user.Password;
            passwordHistory.ChangeDate= DateTime.Now;
            _context.Entry(passwordHistory).State=EntityState.Added;
            // Marking the user Unchanged makes the save insert only the history row, not the
            // attached user.
            _context.Entry(passwordHistory.User).State = EntityState.Unchanged;
            await _context.SaveChangesAsync();
            return user;
        }

        public async Task<IEnumerable<PasswordHistory>> SelectForUserId(int id)
        {
            return await _context.PasswordHistory
                .AsNoTracking()
                .Where(c => c.User.Id == id)
                .ToListAsync();
        }
    }
}
