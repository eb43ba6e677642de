/*
 * Reads dashboard-presentation links from the EF Core context without change tracking, filtering
 * by the id of each link's related Presentation.
 */
using Domain.Classes;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Infra.Repositories;

public class DashboardPresentationRepository : Domain.Interfaces.IDashboardPresentationRepository
{
    protected readonly ModelContext _context;

    public DashboardPresentationRepository(ModelContext context)
    {
        _context = context;
    }

    /// <summary>
    /// If no link matches the id, the result is an empty sequence rather than null.
    /// </summary>
    public async Task<IEnumerable<DashboardPresentation>> SelectAllByPresentation(int presentationId)
    {
        return await _context.DashboardPresentation.AsNoTracking()
            .Where(c => c.Presentation.Id == presentationId)
            .ToListAsync();
    }
}
