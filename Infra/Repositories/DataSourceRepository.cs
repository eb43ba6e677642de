/*
 * Stores and reads a company's data sources through the EF Core context. Reads are untracked,
 * limited to the given company id, and load the related Provider.
 */
using Dapper;
using Devart.Data.Oracle;
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Infra.Repositories
{
    public class DataSourceRepository : IDataSourceRepository
    {
        protected readonly ModelContext _context;

        public DataSourceRepository(ModelContext context)
        {
            _context = context;
        }

        public async Task<DataSource> Add(int companyId, DataSource dataSource)
        {
            // The company stub gives only the key; the saved entity is returned as passed in.
            dataSource.Company = new Company { Id = companyId };

            _context.Entry(dataSource).State = EntityState.Added;

            await _context.SaveChangesAsync();
            return dataSource;
        }
        public async Task<IEnumerable<DataSource>> SelectAll(int companyId)
        {
            return await _context.DataSource.AsNoTracking()
                            .Where(c => c.Company.Id == companyId).Include(c => c.Provider)
                            .ToListAsync();
        }
        /// <summary>
        /// Returns null when the id belongs to another company.
        /// </summary>
        public async Task<DataSource> SelectForId(int companyId, int id)
        {
            return await _context.DataSource.AsNoTracking()
                            .Where(c => c.Company.Id == companyId && c.Id == id).Include(c => c.Provider)
                            .FirstOrDefaultAsync();
        }
        /// <summary>
        /// The row is written by its Id with no prior load, so every mapped column is overwritten
        /// from the passed object. If no row has that Id, SaveChangesAsync throws a
        /// DbUpdateConcurrencyException because no rows are affected.
        /// </summary>
        public async Task<DataSource> Update(int companyId, DataSource dataSource)
        {
            dataSource.Company = new Company { Id = companyId };

            _context.Entry(dataSource).State = EntityState.Modified;
            await _context.SaveChangesAsync();
            return dataSource;
        }

        /// <summary>
        /// Returns the first of the company's data sources flagged ProviderWmsFenleto, or null
        /// when none is flagged. With several flagged rows, no order is applied.
        /// </summary>
        public DataSource SelectFirstFenletoWmsProvider(int companyId)
        {
            return _context.DataSource.AsNoTracking()
                            .Where(c => c.Company.Id == companyId && c.ProviderWmsFenleto == true).Include(c => c.Provider).FirstOrDefault();
        }
    }
}
