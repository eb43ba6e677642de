/*
 * Records login attempts and reads a user's login history, newest first. CheckLastThreeUnsucess
 * inspects that history for consecutive recent failures, and Add saves an attempt linked to an
 * already stored user.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;

public class LoginRepository : ILoginRepository
{
    protected readonly ModelContext _context;
    
    public LoginRepository(ModelContext context)
    {
        _context = context;
    }
    
    public bool CheckLastThreeUnsucess(int idUser)
    {
        
        var logns = _context.Login.AsNoTracking()
            .Where(c => c.User.Id == idUser)
            .OrderByDescending(c => c.DateTimeLogin).ToList();
        // Fewer than two logins returns false. With two or more, the result is true only if the
        // two newest both failed. Newest-first [failed, failed, succeeded] gives true, and
        // [failed, succeeded, failed] gives false.
        if (logns.Count >= 2)
        {
            return logns.OrderByDescending(c => c.DateTimeLogin).Take(2).Where(c => c.Success == false).Count() == 2;
        }

        return false;
    }
    
    public async Task<Login> Add(Login login)
    {
        _context.Entry(login).State = EntityState.Added;
        // Marking the user Unchanged links the login to the existing user row without inserting or
        // updating that row.
        _context.Entry(login.User).State = EntityState.Unchanged;
        
        await _context.SaveChangesAsync();
        return login;
    }

    public async Task<IEnumerable<Login>> SelectForUserId(int id)
    {
        return await _context.Login.AsNoTracking()
            .Include(c => c.User)
            .Where(c => c.User.Id == id)
            .OrderByDescending(c => c.DateTimeLogin)
            .ToListAsync();
    }
    
    public async Task<IEnumerable<Login>> SelectForUserIdWithoutUser(int id)
    {
        return await _context.Login.AsNoTracking()
            .Where(c => c.User.Id == id)
            .OrderByDescending(c => c.DateTimeLogin)
            .ToListAsync();
    }
}
