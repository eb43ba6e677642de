using Domain.Classes;
using Domain.Interfaces;
using Infra.Context;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;

namespace Infra.Repositories;

/// <summary>
/// Company persistence in the application database through EF Core. Reads are untracked, so updates
/// attach entities explicitly by setting their state.
/// </summary>
public class CompanyRepository : ICompanyRepository
{
    protected readonly ModelContext _context;
    private readonly IProfileRepository profileRepository;

    public CompanyRepository(ModelContext context, IProfileRepository profileRepository)
    {
        _context = context;
        this.profileRepository = profileRepository;
    }

    public async Task<Company> Add(Company company)
    {
        // The extension is marked Added explicitly. A null AICompanyExtension makes this call fail
        // before anything is saved.
        _context.Entry(company.AICompanyExtension).State = EntityState.Added;
        _context.Entry(company).State = EntityState.Added;

        await _context.SaveChangesAsync();

        return company;
    }

    public async Task<IEnumerable<Company>> Search(Expression<Func<Company, bool>> predicate)
    {
        return await _context.Company.AsNoTracking()
            .Where(predicate)
            .ToListAsync();
    }

    public List<Company> SelectAll()
    {
        return _context.Company.AsNoTracking()
            .ToList();
    }

    public List<Company> SelectAllByWMSType(string typeWms)
    {
        return _context.Company.AsNoTracking()
            .Where(c => c.WMSType.Equals(typeWms))
            .ToList();
    }

    public List<Company> SelectActive()
    {
        return _context.Company.AsNoTracking()
            .Where(c => c.Status == true)
            .ToList();

    }

    public List<Company> SelectTemplate()
    {
        return _context.Company.AsNoTracking()
            .Where(c => c.Status == true && c.IsTemplateRepositoryCompany == true) // Quero apenas os registros que forem o Template modelo e estiverem ativos
            .ToList();
    }

    public async Task<Company?> SelectForId(int id)
    {
        return await _context.Company.AsNoTracking()
            .Where(c => c.Id == id)
            .Include(c => c.AICompanyExtension) // Inclui objeto de extensão
            .FirstOrDefaultAsync();
    }

    public async Task<Company?> SelectForIdWithSmtpPassword(int id)
    {
        return await _context.Company.AsNoTracking()
            .Where(c => c.Id == id)
            .FirstOrDefaultAsync();
    }

    /// <summary>
    /// Updates the company as a whole, but the two admin flags always come from the stored row, so
    /// callers cannot change them here. An empty SmtpPassword keeps the saved one.
    /// </summary>
    public async Task<Company> Update(Company company)
    {
        // A missing id leaves storedCompany null and the flag copies below throw.
        var storedCompany = await SelectForId(company.Id);

        //Caso a senha esteja vazia o sistema ira atualizar com a mesma senha
        if (string.IsNullOrEmpty(company.SmtpPassword))
        {
            company.SmtpPassword = SelectForIdWithSmtpPassword(company.Id).Result.SmtpPassword;
        }

        company.IsAiSystemAdministrator = storedCompany.IsAiSystemAdministrator;
        company.IsTemplateRepositoryCompany = storedCompany.IsTemplateRepositoryCompany;

        //Compatibilidade - pode acontecer do objeto AICompanyExtension ser nulo caso a empresa tenha sido criada antes do ultimo patch
        if (company.AICompanyExtension != null)
        {
            // Takes the stored extension's key so EF updates the existing row instead of one with
            // the incoming id; with none stored (no extension, or the unsaved default of key 0) the
            // incoming one is added as a new row.
            company.AICompanyExtension.Id = storedCompany.AICompanyExtension?.Id ?? 0;
            _context.Entry(company.AICompanyExtension).State = company.AICompanyExtension.Id == 0 ? EntityState.Added : EntityState.Modified;
        }

        _context.Entry(company).State = EntityState.Modified;

        await _context.SaveChangesAsync();
        return company;
    }

    public void UpdateStatus(bool status, int companyId)
    {
    }

    /// <summary>
    /// Issues a GUID token only when none exists; an existing token is returned untouched, so
    /// repeated calls never rotate it.
    /// </summary>
    public async Task<Company?> GenerateToken(int companyId)
    {
        var company = await SelectForId(companyId);
        if (company == null)
        {
            throw new InvalidOperationException("Empresa não localizada");
        }

        // The untracked instance from SelectForId is attached below; clearing the tracker first
        // avoids a conflict with any tracked entity that has the same key.
        _context.ChangeTracker.Clear();

        if (string.IsNullOrEmpty(company.ConnectionString))
        {
            throw new InvalidOperationException("String de conexão não informada");
        }
        else
        {
            if (string.IsNullOrEmpty(company.TokenWmsAuthentication))
            {
                company.TokenWmsAuthentication = Guid.NewGuid().ToString();
            }
            else
            {
                return company;
            }

            _context.Entry(company).State = EntityState.Modified;
            await _context.SaveChangesAsync();

        }

        return company;
    }

    public bool CheckIfCompanyIsTemplateRepository(int id)
    {
        return _context.Company
            .AsNoTracking()
            .Where(c => c.Id == id && c.IsTemplateRepositoryCompany == true)
            .Any();
    }
}
