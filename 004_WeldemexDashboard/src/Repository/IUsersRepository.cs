using Microsoft.AspNetCore.Components.Forms;
using Weldemex.Dashboard.Data.Models;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Claims;
using System.Threading.Tasks;
using static Weldemex.Dashboard.Data.Models.Permission;

namespace Weldemex.Dashboard.Repository
{
    /// <summary>
    /// User lookups, avatars, permission symbols, substitutes and license checks. GetUsersAsync is
    /// overloaded: one form returns a filtered list, the other resolves a single user from a
    /// ClaimsPrincipal.
    /// </summary>
    public interface IUsersRepository
    {
        /// <summary>
        /// Gets <see cref="Avatar"/> of the user.
        /// </summary>
        /// <param name="id">Id of the user</param>
        /// <returns><see cref="Avatar"/> instance or null.</returns>
        Task<Avatar> GetAvatarAsync(string id);

        /// <summary>
        /// Gets only user.
        /// </summary>
        Task<List<SymbolType>> GetDashboardPermissionAsync(AppUser user);

        /// <summary>
        /// Gets users by name with all substitutes.
        /// </summary>
        Task<List<AppUser>> GetUserWithSubstitutesAsync(string userId);

        /// <summary>
        /// Checks a single SymbolType for the principal. HasDashboardPermissionAsync has the same
        /// arguments, so pick the one that matches the area being guarded.
        /// </summary>
        Task<bool> HasPermissionAsync(ClaimsPrincipal user, SymbolType symbol);

        /// <summary>
        /// Gets list of <see cref="AppUser"/>
        /// </summary>
        /// <param name="where">Linq where clause</param>
        /// <param name="selectOnlyEssentials">Gets only essentials fields, faster</param>
        /// <param name="includeGroups">Include the groups of users</param>
        /// <param name="includeTeams">Include the teams of users</param>
        /// <param name="includePermissions">Include the permissions of users</param>
        /// <param name="excludeMasterUser">Exclude the master user</param>
        /// <returns>List of <see cref="AppUser"/></returns>
        Task<List<AppUser>> GetUsersAsync(
            Expression<Func<AppUser, bool>> where = null,
            bool selectOnlyEssentials = true,
            bool includeGroups = false,
            bool includeTeams = false,
            bool includePermissions = false,
            bool excludeMasterUser= true);

        /// <summary>
        /// Return the main user of the license.
        /// </summary>
        /// <returns>Null or licence owner.</returns>
        Task<AppUser> GetSupervisor();

        /// <summary>
        /// Gets permissions with prepared symbols for dashboard module.
        /// </summary>
        Task<List<SymbolType>> GetDashboardPermissionAsync(ClaimsPrincipal claims);

        /// <summary>
        /// Changes avatar for user.
        /// </summary>
        /// <param name="user">User of the avatar</param>
        /// <param name="avatar">File of the avatar</param>
        /// <returns>True if success</returns>
        Task<bool> ChangeAvatar(AppUser user, byte[] avatar);

        /// <summary>
        /// Sets default user avatar
        /// </summary>
        /// <param name="user">User id</param>
        Task SetDefaultAvatar(AppUser user);

        /// <summary>
        /// Gets user based on claims <see cref="ClaimsPrincipal"/>.
        /// They are provided automatically with linq query.
        /// </summary>
        Task<AppUser> GetUsersAsync(ClaimsPrincipal user);

        /// <summary>
        /// Deletes user.
        /// </summary>
        /// <param name="userId"></param>
        Task DeletUserAsync(string userId);

        /// <summary>
        /// Check if exist any license.
        /// </summary>
        Task<bool> AnyLicense();

        /// <summary>
        /// Check if any users was created in the system.
        /// </summary>
        Task<bool> AnyUsers();

        /// <summary>
        /// Check pin.
        /// </summary>
        /// <param name="v"></param>
        /// <returns></returns>
        Task<bool> CheckPin(string v);

        /// <summary>
        /// List of the substitutes.
        /// </summary>
        Task<List<Substitute>> GetSubstitutes();

        /// <summary>
        /// Same signature as HasPermissionAsync. It is meant for the dashboard module, whose
        /// prepared symbols come from GetDashboardPermissionAsync.
        /// </summary>
        Task<bool> HasDashboardPermissionAsync(ClaimsPrincipal user, SymbolType symbol);

        /// <summary>
        /// Synchronous: it works only on users already loaded. Their permissions need to be on the
        /// objects passed in. GetUsersAsync leaves them out by default (includePermissions false,
        /// selectOnlyEssentials true).
        /// </summary>
        List<SymbolType> GetUserPermissions(List<AppUser> users);
    }
}
