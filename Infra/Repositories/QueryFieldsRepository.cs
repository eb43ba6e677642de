using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Infra.Util;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace Infra.Repositories
{
    public class QueryFieldsRepository : IQueryFieldsRepository
    {
        protected readonly ModelContext _context;
        public QueryFieldsRepository
        (
            ModelContext context
        )
        {
            _context = context;
        }

        /// <summary>
        /// Loads the query with its fields and returns only the fields; an unknown query id gives
        /// an empty list.
        /// </summary>
        public async Task<IEnumerable<QueryFields>> SelectAllForQueryId(int queryId)
        {
            return (await _context.Query
                .Where(c => c.Id == queryId)
                .Include(c => c.Fields)
                .FirstOrDefaultAsync())?.Fields ?? new List<QueryFields>();
        }
    }
}
