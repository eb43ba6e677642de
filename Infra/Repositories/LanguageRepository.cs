namespace Infra.Repositories
{
    using Infra.Context;
    using Domain.Interfaces;
    using Domain.Classes;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Stores and reads the languages; there is no company scoping here. Reads are untracked.
    /// </summary>
    public class LanguageRepository : ILanguageRepository
    {
        protected readonly ModelContext _context;

        public LanguageRepository(ModelContext context)
        {
            _context = context;
        }

        public async Task<Language> Add(Language language)
        {
            // An id set by the caller is kept, so the seeded languages get the ids the
            // translations map.
            _context.Entry(language).State = EntityState.Added;
            await _context.SaveChangesAsync();
            return language;
        }

        public async Task<Language> Update(Language language)
        {
            _context.Entry(language).State = EntityState.Modified;
            await _context.SaveChangesAsync();
            return language;
        }

        public async Task<Language> SelectForId(int id)
        {
            return await _context.Language.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
        }

        public async Task<Language> SelectForName(string name)
        {
            return await _context.Language.AsNoTracking().FirstOrDefaultAsync(c => c.Name == name);
        }

        public async Task<Language> SelectForInitials(string initials)
        {
            return await _context.Language.AsNoTracking().FirstOrDefaultAsync(c => c.Initials == initials);
        }

        public async Task<List<Language>> SelectAll()
        {
            return await _context.Language.AsNoTracking().OrderBy(c => c.Id).ToListAsync();
        }
    }
}
