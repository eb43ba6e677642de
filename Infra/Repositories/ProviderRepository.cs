/*
 * Stores and lists provider records through the shared model context. Add marks one provider as
 * new and saves it immediately, returning the same object. SelectAll reads every provider
 * untracked, so edits to the results are not saved by this context.
 */
namespace Infra.Repositories
{
    using Infra.Context;
    using Domain.Interfaces;
    using Domain.Classes;
    using Microsoft.EntityFrameworkCore;

    public class ProviderRepository : IProviderRepository
    {
        protected readonly Infra.Context.ModelContext _context;

        public ProviderRepository(Infra.Context.ModelContext context)
        {
            _context = context;
        }

        public async Task<Provider> Add(Provider provider)
        {
            _context.Entry(provider).State = Microsoft.EntityFrameworkCore.EntityState.Added;
            await _context.SaveChangesAsync();
            return provider;
        }

        public async Task<IEnumerable<Provider>> SelectAll()
        {
            return await _context.Provider.AsNoTracking().ToListAsync();
        }
    }
}
