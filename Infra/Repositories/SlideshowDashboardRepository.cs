/*
 * Finds the link rows between slideshows and one dashboard: SelectForDashboardId returns every
 * SlideshowDashboard row whose Dashboard has the given id. The rows are read untracked, so changes
 * to them are not saved.
 */
using System.Collections.Generic;
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;
public class SlideshowDashboardRepository : ISlideshowDashboardRepository
{
    protected readonly ModelContext _context;

    public SlideshowDashboardRepository(ModelContext context, ICompanyRepository companyRepository)
    {
        _context = context;
    }

    public async Task<List<SlideshowDashboard>> SelectForDashboardId(int dashboardId)
    {
        return await _context.SlideshowDashboard.Where(c => c.Dashboard.Id == dashboardId).AsNoTracking().ToListAsync();
    }
}
