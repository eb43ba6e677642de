/*
 * Reads and writes User rows through an Entity Framework Core context, loading related profile,
 * company, preference, permission and menu data with Include chains chosen per caller. Most reads
 * use AsNoTracking, so the returned users are detached from the context. The update methods
 * reattach them by setting entry states by hand, marking the user Modified and its profile and
 * company Unchanged so that only the user row is written. Credential lookups match the given name
 * against either UserName or Email. Deletion gathers a user's logins, password history and
 * change-password links through injected repositories, then removes them before the user inside
 * one database transaction.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Infra.Repositories
{
    public class UserRepository : IUserRepository
    {
        protected readonly ModelContext _context;
        /// <summary>
        /// Passed on to the ThemeRepository that UpdateTheme builds; the three repositories below
        /// are used only by Delete.
        /// </summary>
        protected readonly ICompanyRepository _companyRepository;
        protected readonly ILoginRepository _loginRepository;
        protected readonly IPasswordHistoryRepository _passwordHistoryRepository;
        protected readonly ILinkChangePasswordRepository _linkChangePasswordRepository;

        public UserRepository(ModelContext context, ICompanyRepository companyRepository, ILoginRepository loginRepository,
        IPasswordHistoryRepository passwordHistoryRepository, ILinkChangePasswordRepository linkChangePasswordRepository)
        {
            _context = context;
            _companyRepository = companyRepository;
            _loginRepository = loginRepository;
            _passwordHistoryRepository = passwordHistoryRepository;
            _linkChangePasswordRepository = linkChangePasswordRepository;
        }

        /// <summary>
        /// Resetting Id to 0 lets the database generate the key. The preferences entry is marked
        /// Added as well, so both rows are inserted by the same SaveChanges call. user.Preferences
        /// must be non-null, because Entry rejects null.
        /// </summary>
        public async Task<User> Add(User user)
        {
            user.Id = 0;

            _context.Entry(user.Preferences).State = EntityState.Added;
            _context.Entry(user).State = EntityState.Added;
            await _context.SaveChangesAsync();
            return user;
        }

        public async Task<IEnumerable<User>> SelectAll(Company company)
        {
            // The query is built but not run here. It executes when the caller enumerates the
            // result, which must happen while this context is still alive.
            return _context.User
                  .Where(c => c.Company.Id == company.Id)
                  .AsNoTracking()
                  .Include(c => c.Profile)
                  .AsQueryable();
        }

        public async Task<IEnumerable<User>> SelectAllWithDependencies()
        {
            // Preferences is included twice so that both Language and Theme load, each through its
            // own ThenInclude path.
            return await _context.User
                          .AsNoTracking()
                          .Include(c => c.Profile)
                          .Include(c => c.Company)
                          .Include(c => c.Preferences)
                          .ThenInclude(c => c.Language)
                          .Include(c => c.Preferences)
                          .ThenInclude(c => c.Theme)
                          .ToListAsync();
        }

        public async Task<User> SelectForId(int id)
        {
            return await _context.User
                         .AsNoTracking()
                         .Include(c => c.Profile)
                         .Include(c => c.Company)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Language)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Theme)
                         .Where(c => c.Id == id)
                         .FirstOrDefaultAsync();
        }

        public async Task<User> SelectForUserName(string userName)
        {
            // Returns the first user whose UserName or Email equals the argument, or null. Each
            // access permission is loaded with its menu item and its permission rules.
            return _context.User.AsNoTracking()
                         .Where(c => c.UserName == userName || c.Email == userName)
                         .Include(c => c.Profile)
                         .ThenInclude(c => c.AccessPermissions)
                         .ThenInclude(x => x.MenuItem)
                         .Include(c => c.Profile)
                         .ThenInclude(c => c.AccessPermissions)
                         .ThenInclude(y => y.PermissionRules)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Language)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Theme)
                         .Include(c => c.Company)
                         .FirstOrDefault();
        }

        public bool ValidUser(string username, string password)
        {
            // Compares the stored Password column directly with the given string, so the caller
            // must pass the password in the same form it is stored. The result is true when at
            // least one row matches.
            return _context.User
                .Where(c => (c.UserName == username || c.Email == username) && c.Password == password)
                .AsNoTracking()
                .ToList().Count > 0;
        }

        public bool AccessReleased(string username)
        {
            // First throws InvalidOperationException when no user matches, so the name must be
            // known to exist, for example after ValidUser returned true.
            return _context.User
                .Where(c => c.UserName == username || c.Email == username)
                .AsNoTracking()
                .First().Status;
        }

        public bool UserCompanyActive(string userName)
        {
            // Company is included so that its Status can be read; as above, an unknown name
            // throws.
            return _context.User
                .Where(c => c.UserName == userName || c.Email == userName)
                .AsNoTracking()
                .Include(c => c.Company)
                .First().Company.Status;
        }

        public User SelectForUsernameOrEmail(string username)
        {
            // Same lookup as SelectForUserName, but run synchronously and also loading each menu
            // item's Submenu.
            return _context.User.Where(c => c.UserName == username || c.Email == username)
                         .AsNoTracking()
                         .Include(c => c.Profile)
                         .ThenInclude(c => c.AccessPermissions)
                         .ThenInclude(c => c.MenuItem)
                         .ThenInclude(c => c.Submenu)
                         .Include(c => c.Profile)
                         .ThenInclude(c => c.AccessPermissions)
                         .ThenInclude(c => c.PermissionRules)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Language)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Theme)
                         .Include(c => c.Company)
                         .FirstOrDefault();
        }

        public async Task<User> SelectForIdWithDependencies(int id)
        {
            return await _context.User
                         .AsNoTracking()
                         .Include(c => c.Profile)
                         .ThenInclude(c => c.AccessPermissions)
                         .ThenInclude(x => x.MenuItem)
                         .Include(c => c.Profile)
                         .ThenInclude(c => c.AccessPermissions)
                         .ThenInclude(y => y.MenuItem)
                         .Include(c => c.Company)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Language)
                         .Include(c => c.Preferences)
                         .ThenInclude(c => c.Theme)
                         .Where(c => c.Id == id)
                         .FirstOrDefaultAsync();
        }

        public async Task<User> Update(User user)
        {
            // Records the user in the password history through a repository that shares this
            // context, before the user itself is saved.
            await new PasswordHistoryRepository(_context).Insert(user);


            _context.Entry(user).State = EntityState.Modified;
            // Marking Profile and Company Unchanged attaches them without writing their rows; both
            // must be non-null.
            _context.Entry(user.Profile).State = EntityState.Unchanged;
            _context.Entry(user.Company).State = EntityState.Unchanged;
            await _context.SaveChangesAsync();
            return user;
        }

        public async Task<User> UpdateLanguage(int idUser, int idLanguage)
        {
            // idUser must name an existing user that has preferences, because the result is
            // dereferenced without a check.
            User user = await SelectForIdWithDependencies(idUser);

            user.Preferences.Language = await new LanguageRepository(_context).SelectForId(idLanguage);
            // With Id reset to 0, Add creates a new Preferences row instead of editing the current
            // one. The user is then pointed at that new row. For example, a user whose preferences
            // row has Id 7 ends up referencing a freshly generated id.
            user.Preferences.Id = 0;
            user.Preferences = await new PreferencesRepository(_context).Add(user.Preferences);

            _context.Entry(user).State = EntityState.Modified;
            await _context.SaveChangesAsync();

            return user;
        }

        public async Task<User> UpdateTheme(int idUser, int idTheme)
        {
            User user = await SelectForIdWithDependencies(idUser);

            // If the theme id is not found, the method returns null before anything is saved.
            user.Preferences.Theme = await new ThemeRepository(_context, _companyRepository).SelectForId(idTheme);
            if (user.Preferences.Theme == null)
            {
                return null;
            }

            // The theme row is shared, so only the preference's link to it is written.
            _context.Entry(user.Preferences).State = EntityState.Modified;
            _context.Entry(user.Preferences.Theme).State = EntityState.Unchanged;
            await _context.SaveChangesAsync();

            return user;
        }

        public async Task<IEnumerable<User>> Search(System.Linq.Expressions.Expression<Func<User, bool>> predicate)
        {
            // EF must be able to translate the predicate to SQL, so it should use only mapped
            // members.
            return await _context.User.Where(predicate)
               .AsNoTracking()
               .ToListAsync();
        }

        public async Task<List<User>> SelectAllCombo(int idCompany)
        {
            // Returns only the users of the given company, without loading any related entities.
            return await _context.User.Where(c => c.Company.Id == idCompany).AsNoTracking().ToListAsync();
        }

        /// <summary>
        /// Returns true when the password is not among the user's recent passwords.
        /// BlockPasswordRepeat sets how many recent entries count. For example, with a limit of 3
        /// and 5 history rows, only the 3 rows with the highest Id are compared. With 3 or fewer
        /// rows, the else branch compares every row, which gives the same result.
        /// </summary>
        public bool ValidPasswordHistory(User user, string password)
        {
            List<PasswordHistory> passwordHistory = _context.PasswordHistory.Where(c => c.User.Id == user.Id).AsNoTracking().ToList();

            if (passwordHistory.Count > Convert.ToInt32(user.BlockPasswordRepeat))
            {
                return _context.PasswordHistory.AsNoTracking().Where(c => c.User.Id == user.Id).OrderByDescending(c => c.Id).Take(Convert.ToInt32(user.BlockPasswordRepeat)).ToList().Where(d => d.Password == password).ToList().Count == 0 ? true : false;
            }
            else
            {
                foreach (PasswordHistory passwordH in _context.PasswordHistory.AsNoTracking().Where(c => c.User.Id == user.Id).ToList())
                {
                    if (passwordH.Password == password)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public async Task<IEnumerable<User>> SelectAll()
        {
            // Loads users of all companies, with only Profile included.
            return await _context.User
                  .AsNoTracking()
                  .Include(c => c.Profile)
                  .AsQueryable()
                  .ToListAsync();
        }

        public async Task<User> SelectForEmailWithDependencies(string email)
        {
            // Unlike the name lookups, this matches Email only. It returns null when no user has
            // that email.
            return await _context.User
                        .AsNoTracking()
                        .Include(c => c.Profile)
                        .ThenInclude(c => c.AccessPermissions)
                        .ThenInclude(x => x.MenuItem)
                        .Include(c => c.Profile)
                        .ThenInclude(c => c.AccessPermissions)
                        .ThenInclude(y => y.MenuItem)
                        .Include(c => c.Company)
                        .Where(c => c.Email == email)
                        .FirstOrDefaultAsync();
        }

        public async Task<User> UpdateKeySessionUser(User user)
        {
            // Saves the user row the same way Update does, but writes no password-history entry.
            _context.Entry(user).State = EntityState.Modified;
            _context.Entry(user.Profile).State = EntityState.Unchanged;
            _context.Entry(user.Company).State = EntityState.Unchanged;
            await _context.SaveChangesAsync();

            return user;
        }

        public async Task<User> SelectKeySessionUser(string id)
        {
            // id must be a decimal integer string for Int32.Parse to accept it.
            return await _context.User.AsNoTracking().Where(c => c.Id == Int32.Parse(id)).FirstOrDefaultAsync();
        }

        public async Task<List<User>> SelectAllEmailsCombo(int idCompany)
        {
            // Skips users whose Email is null or empty, so every returned user has an address.
            return await _context.User.Where(c => c.Company.Id == idCompany && c.Email != null && c.Email != string.Empty).AsNoTracking().ToListAsync();
        }

        public async Task<bool> Delete(int companyId, int id)
        {
            // A user who is missing, or whose company is null or a different company, yields false
            // and nothing is removed.
            var user = await this.SelectForId(id);

            if (user == null || user.Company?.Id != companyId)
            {
                return false;
            }

            // The dependent rows are loaded before the transaction opens; only the removals run
            // inside it.
            var userLogins = await _loginRepository.SelectForUserIdWithoutUser(user.Id);
            var userPasswordHistorys = await _passwordHistoryRepository.SelectForUserId(user.Id);
            var linkChangePasswords = await _linkChangePasswordRepository.SelectEnumerableForUserId(user.Id);
            using var transaction = _context.Database.BeginTransaction();

            try
            {
                // Logins, password history and change-password links are removed before the user,
                // so that no row still refers to the user when it is deleted. Each removal is
                // saved on its own, but all of them stay inside the transaction.
                foreach (var userLogin in userLogins)
                {
                    _context.Remove(userLogin);
                    await _context.SaveChangesAsync();
                }

                foreach (var userPasswordHistory in userPasswordHistorys)
                {
                    _context.Remove(userPasswordHistory);
                    await _context.SaveChangesAsync();
                }

                foreach (var linkChangePassword in linkChangePasswords)
                {
                    _context.Remove(linkChangePassword);
                    await _context.SaveChangesAsync();
                }

                _context.Remove(user);
                await _context.SaveChangesAsync();

                await _context.SaveChangesAsync();
                transaction.Commit();
            }
            catch (Exception e)
            {
                // The rollback undoes every removal saved so far. The new exception keeps only the
                // message, not the original exception type or stack trace.
                transaction.Rollback();
                throw new Exception(e.Message);
            }

            // Reached only after the commit has succeeded.
            return true;
        }
    }
}
