/*
 * Stores and reads AICompanyExtension rows through the injected ModelContext. Add and Update set
 * the entity's state and save at once, returning the same instance they were given, and
 * SelectForId reads one row without change tracking.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace Infra.Repositories
{
    public class AICompanyExtensionRepository : IAICompanyExtensionRepository
    {
        protected readonly ModelContext _context;

        public AICompanyExtensionRepository(ModelContext context)
        {
            _context = context;
        }

        #region PUBLIC
        public async Task<AICompanyExtension> Add(AICompanyExtension company)
        {
            // Setting the entry state attaches an untracked entity, so SaveChangesAsync inserts it
            // and writes any database-generated key back into company.
            _context.Entry(company).State = EntityState.Added;
            await _context.SaveChangesAsync();
            return company;
        }

        public async Task<AICompanyExtension> Update(AICompanyExtension company)
        {
            _context.Entry(company).State = EntityState.Modified;
            await _context.SaveChangesAsync();
            return company;
        }

        public async Task<AICompanyExtension> SelectForId(int id)
        {
            // Returns null when no row has this id; because the result is untracked, it can be
            // handed to Update, which attaches it as Modified.
            return await _context.AICompanyExtension.AsNoTracking().Where(c => c.Id == id).FirstOrDefaultAsync();
        }
        #endregion
    }
}
