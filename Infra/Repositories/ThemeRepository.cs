/*
 * Stores themes in EF Core. Each theme is either owned by a company or has a null Company, and
 * SelectDefault lists the latter. Add resolves the company through the company repository before
 * inserting. The reads return untracked entities, so changes are saved only when a theme is passed
 * to Update, which attaches it as Modified.
 */
using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;

namespace Infra.Repositories;
public class ThemeRepository : IThemeRepository
{
    protected readonly ModelContext _context;
    protected readonly ICompanyRepository _companyRepository;

    public ThemeRepository(ModelContext context, ICompanyRepository companyRepository)
    {
        _context = context;
        _companyRepository = companyRepository;
    }

    public async Task<Theme> Add(Theme theme, int idCompany)
    {
        // The company is loaded by id and set as the theme's owner before the insert.
        var company = await _companyRepository.SelectForId(idCompany);
        theme.Company = company;
        _context.Entry(theme).State = EntityState.Added;
        await _context.SaveChangesAsync();
        return theme;
    }

    public async Task<Theme> Update(Theme theme)
    {
        // Marking the entity Modified writes every column, so any property left unset on the
        // incoming theme overwrites the stored value.
        _context.Entry(theme).State = EntityState.Modified;
        await _context.SaveChangesAsync();
        return theme;
    }

    public async Task<Theme> SelectForId(int id)
    {
        return await _context.Theme.Where(c => c.Id == id).AsNoTracking().FirstOrDefaultAsync();
    }

    public async Task<Theme> SelectForIdAndCompany(int id, int idCompany)
    {
        //Incluido company, pois sem isso o filtro do modelo nas telas do tema não estava funcionando corretamente       
        return await _context.Theme.AsNoTracking().Include(c => c.Company).Where(c => c.Id == id && c.Company.Id == idCompany).FirstOrDefaultAsync();
    }

    public async Task<IEnumerable<Theme>> SelectAll()
    {
        return await _context.Theme.AsNoTracking().Include(c=>c.Company).ToListAsync();
    }

    public async Task<IEnumerable<Theme>> SelectAllForIdCompany(int idCompany)
    {
        // Company is used only in the filter and is not included, so it is not loaded on these
        // results.
        return await _context.Theme.AsNoTracking().Where(c => c.Company.Id == idCompany).ToListAsync();
    }

    public async Task<IEnumerable<Theme>> SelectDefault()
    {
        // Selects only the themes that have no owning company.
        return await _context.Theme.AsNoTracking().Where(c => c.Company == null).ToListAsync();
    }

   public int SelectMaxThemeId()
    {
        // Runs a MAX query over the table. With no themes at all, EF Core throws
        // InvalidOperationException, because the result type is a non-nullable int.
        return _context.Theme.Max(p => p.Id);
    }
}
