/*
 * Reads every Screen row through the injected EF Core context and returns them as an untracked
 * list, so edits to the results are not saved.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;
public class ScreenRepository : IScreenRepository
{
    protected readonly ModelContext _context;

    public ScreenRepository(ModelContext context)
    {
        _context = context;
    }

    public async Task<IEnumerable<Screen>> SelectAll(int idCompany)
    {
        return await _context.Screen.AsNoTracking().ToListAsync();
    }
}
