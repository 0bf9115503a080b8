using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    /// <summary>
    /// Reads and writes user details, permission sets, enable state and profile data.
    /// </summary>
    public interface IPermissionRepository
    {
        Task DisableUser(AppUser appUser);

        Task EnableUser(AppUser appUser);

        Task<UserDetailsViewModel> GetUserDetailsAsync(string userId);

        /// <summary>
        /// The three result sequences are unnamed tuple elements, so callers depend on their
        /// position. Adding or reordering one breaks every deconstruction.
        /// </summary>
        Task<(IEnumerable<string>, IEnumerable<int>, IEnumerable<string>)> GetUserPermissionsAsync(string userId);

        Task<bool> SaveUserDetailsAsync(UserDetailsViewModel viewModel);

        /// <summary>
        /// Adds <see cref="ApplicationDbContext.DefaultUserPermissions"/> to the <paramref name="invitedUser"/>.
        /// </summary>
        /// <param name="invitedUser"></param>
        Task<bool> AddDefaultPermissionAsync(AppUser invitedUser);

        /// <summary>
        /// <see cref="ApplicationDbContext.DefaultAdminPermissions"/> to the <paramref name="invitedUser"/>.
        /// </summary>
        /// <param name="invitedUser"></param>
        Task<bool> AddAdminPermissionAsync(AppUser invitedUser);

        /// <summary>
        /// Saves avatar and name of the user.
        /// </summary>
        Task SaveUserProfileAsync(string id, string avatar, string name);
    }
}
