/*
 * Stores and reads password-change links with Entity Framework Core, keeping an access counter on
 * each link. Add resets the counter, and SelectForUserId picks a user's newest link by
 * GenerationDate, raises its counter and saves it back through Update.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;

public class LinkChangePasswordRepository : ILinkChangePasswordRepository
{
    protected readonly ModelContext _context;
    
    public LinkChangePasswordRepository(ModelContext context)
    {
        _context = context;
    }

    public async Task<LinkChangePassword> Add(LinkChangePassword link)
    {
        _context.Entry(link).State = EntityState.Added;
        // This is set after the entry is marked Added, so a new link is always saved with a zero
        // counter whatever the caller passed.
        link.Acessed = 0;
        
        await _context.SaveChangesAsync();
        return link;
    }

    public async Task<LinkChangePassword> Update(LinkChangePassword link)
    {
        // Every column is marked modified, so the whole detached object overwrites the stored row.
        _context.Entry(link).State = EntityState.Modified;

        await _context.SaveChangesAsync();
        return link;
    }
    
    public async Task<LinkChangePassword> SelectForId(int id)
    {
        return await _context.LinkChangePassword.AsNoTracking()
            .Where(c => c.Id == id)
            .FirstOrDefaultAsync();
    }

    public async Task<LinkChangePassword> SelectForUserId(int idUser)
    {
        var links = await _context.LinkChangePassword.AsNoTracking()
            .Where(c => c.User.Id == idUser)
            .OrderByDescending(c => c.GenerationDate)
            .ToListAsync();
        if (links.Count > 0)
        {
            // This changes the untracked copy, and Update then attaches it and saves it. Only the
            // newest link's count changes, for example from 2 to 3.
            links.FirstOrDefault().Acessed++;
            await Update(links.FirstOrDefault());
            return links.FirstOrDefault();
        }

        return null;
    }

    public int SelectMaxLinkChangePassowrdId()
    {
        // With no rows, the non-nullable Max throws instead of returning zero.
        return _context.LinkChangePassword.Max(p => p.Id);
    }

    public async Task<IEnumerable<LinkChangePassword>> SelectEnumerableForUserId(int idUser)
    {
        return await _context.LinkChangePassword.AsNoTracking()
            .Where(c => c.User.Id == idUser)
            .OrderByDescending(c=> c.GenerationDate)
            .ToListAsync();
    }
}
