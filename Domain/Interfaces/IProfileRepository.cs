/*
 * Declares profile storage: insert, update, lookups and lists, plus creation of builder, admin and
 * custom profiles for a company.
 */
using Domain.Classes;

namespace Domain.Interfaces
{
    public interface IProfileRepository
    {
        /// <summary>
        /// Here the company id comes after the profile, while CreateAdminProfile takes it first.
        /// </summary>
        Task<Profile> Add(Profile profile,int idCompany);
        Task<Profile> CreateCustomProfiles(Profile profile, int idCompany);
        Task<Profile> CreateBuilderProfile(int idCompany);
        Task<Profile> Update(Profile profile,int idCompany);
        /// <summary>
        /// isAdvancedBuilder defaults to false, like the optional flag on company creation.
        /// </summary>
        Task<Profile> CreateAdminProfile(int companyId, bool isAdvancedBuilder = false);
        Task<IEnumerable<Profile>> SelectAll(int idCompany);
        /// <summary>
        /// This overload returns an IQueryable with no company id; the other returns an IEnumerable
        /// for one company.
        /// </summary>
        IQueryable<Profile> SelectAllWithDependencies();
        Task<Profile> SelectForId(int id,int idCompany,int idLanguage);
        IEnumerable<Profile> SelectAllWithDependencies(int idCompany);
    }
}
