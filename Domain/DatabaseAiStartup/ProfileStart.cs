/*
 * Builds a profile named Admin whose access permissions are the whole list
 * IAccessPermissionRepository.SelectAllAccess returns. It then stores the profile under the given
 * company id and returns the repository's result.
 */
using System.Threading.Tasks;
using Domain.Classes;
using Domain.Interfaces;

namespace Domain.DatabaseAiStartup
{
    /// <summary>
    /// Seeds the company's admin profile with every menu and submenu item, each with all rules on.
    /// </summary>
    public class ProfileStart
    {
        private readonly IProfileRepository profileRepository;
        private readonly IAccessPermissionRepository accessPermissionRepository;

        public ProfileStart(IProfileRepository profileRepository, IAccessPermissionRepository accessPermissionRepository)
        {
            this.profileRepository = profileRepository;
            this.accessPermissionRepository = accessPermissionRepository;
        }

        public async Task<Profile> Create(int companyId)
        {
            // The permission list is read once, during this call, so it holds only the permissions
            // that exist at that moment. Permissions added later are not in this profile.
            var profile = new Profile
            {
                Name = "Admin",
                Description = "Admin Profile",
                AccessPermissions = await accessPermissionRepository.SelectAllAccess()
            };

            return await profileRepository.Add(profile, companyId);
        }
    }
}
