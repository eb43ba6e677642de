/*
 * Adds, updates and looks up preference rows through an Entity Framework context, with each write
 * saved at once.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories
{
    public class PreferencesRepository : IPreferencesRepository
    {
        protected readonly ModelContext _context;

        public PreferencesRepository(ModelContext context)
        {
            _context = context;
        }

        public async Task<Preferences> Add(Preferences preferences)
        {
            _context.Entry(preferences).State = EntityState.Added;
            await _context.SaveChangesAsync();
            return preferences;
        }

        public async Task<Preferences> Update(Preferences preferences)
        {
            // Modified marks every column for update, so a detached entity is saved without
            // loading it first.
            _context.Entry(preferences).State = EntityState.Modified;
            await _context.SaveChangesAsync();
            return preferences;
        }

        public async Task<Preferences> SelectForId(int id)
        {
            // Returns null when no row has this id; the result is untracked, so edits need Update.
            return await _context.Preferences
                .AsNoTracking()
                .Where(c => c.Id == id)
                .FirstOrDefaultAsync();
        }
    }
}
