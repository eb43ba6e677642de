/*
 * Returns every Tag row through the EF Core context. Because AsNoTracking is not used, the
 * returned entities stay tracked by that context.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;
public class TagRepository : ITagRepository
{
    protected readonly ModelContext _context;

    public TagRepository(ModelContext context)
    {
        _context = context;
    }

    public async Task<IEnumerable<Tag>> SelectAll()
    {
        return await _context.Tag.ToListAsync();
    }
}
