/*
 * Reads and changes dashboard users, their avatars, substitutions and licences through the EF Core
 * context, and answers permission questions. A claims principal is first turned into an AppUser by
 * the Identity user manager. For dashboard permissions, that user and every user they substitute
 * today are loaded. Their permissions valid today are merged and filtered to three dashboard
 * symbols. The filtered list is cached per user with a 15-minute sliding expiry.
 * HasDashboardPermissionAsync reads that cached list and treats AD_ADMIN as granting any symbol.
 * Writes (avatar changes, soft delete) are saved at once through the shared context.
 */
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    public class UsersRepository : IUsersRepository
    {
        private readonly ApplicationDbContext dashboardContext;

        private readonly UserManager<AppUser> userManager;

        private readonly IMemoryCache memoryCache;

        public UsersRepository(
            ApplicationDbContext dashboardContext,
            UserManager<AppUser> userManager,
            IMemoryCache memoryCache)
        {
            this.dashboardContext = dashboardContext;
            this.userManager = userManager;
            this.memoryCache = memoryCache;
        }

        public async Task<List<AppUser>> GetUsersAsync(
            Expression<Func<AppUser, bool>> where
            = null,
            bool selectOnlyEssentials = true,
            bool includeGroups = false,
            bool includeTeams = false,
            bool includePermissions = false,
            bool excludeMasterUser = true)
        {

            // Sessions are always included; other navigations are added only when their flag is
            // set.
            var users = dashboardContext.Users
                .Include(x=>x.Sessions)
                .AsQueryable();

            // The supervisor account is removed before the caller's filter runs, so a filter
            // cannot bring it back unless excludeMasterUser is false.
            if (excludeMasterUser)
                users = users.Where(u => u.UserName != Supervisor.Login);

            if (where != null)
                users = users.Where(where);

            if (includeTeams)
                users = users.Include(u => u.Teams);

            if (includePermissions)
                users = users
                    .Include(u => u.AdmitedPermissions)
                    .ThenInclude(p => p.Permission);

            // The projection builds fresh AppUser objects, so any property not copied here (for
            // example UserName) stays at its default in the result.
            if (selectOnlyEssentials)
                users = users
                    .Select(x => new AppUser
                    {
                        Id = x.Id,
                        DisplayName = x.DisplayName,
                        Email = x.Email,
                        EmailConfirmed = x.EmailConfirmed,
                        Teams = x.Teams,
                        AdmitedPermissions = x.AdmitedPermissions,
                        Sessions = x.Sessions
                    });

            // Results are untracked, so edits to the returned users are not saved by this
            // context's SaveChangesAsync.
            var list = await users.AsNoTracking()
                .OrderBy(x => x.DisplayName)
                .ToListAsync();

            return list;
        }

        /// <summary>
        /// Gets the user together with the users this user currently substitutes
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<List<AppUser>> GetUserWithSubstitutesAsync(string userId)
        {
            AppUser user = await dashboardContext.Users
                .Include(u => u.AdmitedPermissions)
                    .ThenInclude(p => p.Permission)
                .Include(u => u.Teams)
                .Where(u => u.Id == userId)
                .FirstOrDefaultAsync();

            // An unknown id gives an empty list rather than a list holding null, so callers can
            // treat "no user" and "no permissions" alike.
            if (user == null)
                return new List<AppUser>();

            // The user always comes first, followed by the substituted users. A person substituted
            // through two active records appears twice, which is harmless because
            // GetUserPermissions removes duplicate symbols.
            var userAndSubstitutes = new List<AppUser>() { user };

            // users substituted by this user today, with their admitted permissions
            var substitutes = await dashboardContext.Substitutes
                .Where(s => s.By.Id == user.Id // the substitue is by this user
                    && (s.DateFrom ?? DateTime.MinValue) <= DateTime.Today
                    && (s.DateTo ?? DateTime.MaxValue) >= DateTime.Today
                )
                .Include(s => s.For)
                    .ThenInclude(u => u.AdmitedPermissions)
                        .ThenInclude(p => p.Permission)
                .Include(s => s.For)
                    .ThenInclude(u => u.Teams)
                .Select(s => s.For)
                .ToListAsync();

            userAndSubstitutes.AddRange(substitutes);

            return userAndSubstitutes;
        }

        public Task<List<Substitute>> GetSubstitutes()
        {
            // Today's date is read once so both bounds compare against the same day; a null bound
            // is treated as open-ended, so DateFrom null with DateTo yesterday is excluded.
            DateTime now = DateTime.Today;

            return dashboardContext.Substitutes
                .Where(s =>
                (s.DateFrom ?? DateTime.MinValue) <= now
                && (s.DateTo ?? DateTime.MaxValue) >= now)
                .ToListAsync();
        }

        /// <summary>
        /// If the principal resolves to no user, the private overload returns false.
        /// </summary>
        public async Task<bool> HasPermissionAsync(System.Security.Claims.ClaimsPrincipal user, Permission.SymbolType symbol)
        {
            AppUser u = await userManager.GetUserAsync(user);
            return await HasPermissionAsync(u, symbol);
        }

        /// <summary>
        /// Get the picture of user
        /// </summary>
        /// <param name="id">user id</param>
        /// <returns></returns>
        public Task<Avatar> GetAvatarAsync(string id)
        {
            return dashboardContext.Avatars
                .Where(x => x.AppUserId == id)
                .FirstOrDefaultAsync();
        }

        /// <summary>
        /// Only the user's own permissions are checked here, not those of users they substitute,
        /// unlike the dashboard path.
        /// </summary>
        async Task<bool> HasPermissionAsync(AppUser user, Permission.SymbolType symbol)
        {

            if (user == null)
                return false;

            // The user is reloaded by id so that AdmitedPermissions and Permission are loaded,
            // whatever state the passed object is in.
            AppUser userAndSubstitutes = await dashboardContext.Users
                .Include(u => u.AdmitedPermissions)
                    .ThenInclude(p => p.Permission)
                .Where(u => u.Id == user.Id)
                .FirstOrDefaultAsync();


            // Both bounds are inclusive: a permission with DateFrom and DateTo both equal to today
            // counts.
            return userAndSubstitutes.AdmitedPermissions.Any(p => p.Permission.Symbol == symbol
                && p.DateFrom <= DateTime.Today && p.DateTo >= DateTime.Today);
        }

        public async Task<List<Dashboard.Data.Models.Permission.SymbolType>> GetDashboardPermissionAsync(
            System.Security.Claims.ClaimsPrincipal claims)
        {
            AppUser user = await userManager.GetUserAsync(claims);

            // A principal that resolves to no user yields an empty list, which
            // HasDashboardPermissionAsync treats as no access.
            if (user == null)
                return new List<Permission.SymbolType>();

            var result = await GetDashboardPermissionAsync(user);

            return result;
        }

        public async Task<List<Dashboard.Data.Models.Permission.SymbolType>> GetDashboardPermissionAsync(
            AppUser user)
        {

            if (user == null)
                return new List<Permission.SymbolType>();

            // The key is built from the user id, so each user's list is cached separately.
            var cacheKey = Permission.CacheKey(user.Id);

            object permission;

            // A cached list is reused until 15 minutes pass without it being read, so permission
            // or substitution changes made in the meantime do not show until the entry expires.
            if (!memoryCache.TryGetValue(cacheKey, out permission))
            {
                var cacheEntryOptions = new MemoryCacheEntryOptions().SetSlidingExpiration(TimeSpan.FromMinutes(15));

                var users = await GetUserWithSubstitutesAsync(user.Id);

                // Example: the user holds DA_PODGLAD and substitutes someone holding AD_ADMIN and
                // another symbol; after the filter below, the list is DA_PODGLAD and AD_ADMIN.
                var p = GetUserPermissions(users);

                permission = p
                    .Where(p =>
                    {
                        if (p == Permission.SymbolType.AD_ADMIN
                        || p == Permission.SymbolType.DA_PODGLAD
                        || p == Permission.SymbolType.DA_EDYCJA
                        )
                            return true;

                        return false;
                    })
                    .ToList();

                memoryCache.Set(cacheKey, permission, cacheEntryOptions);
            }


            // The cached object is always stored as a List of SymbolType, so this cast recovers it
            // on both the hit and miss paths.
            var permissions = permission as List<Dashboard.Data.Models.Permission.SymbolType>;

            return permissions;
        }


        /// <summary>
        /// Flattens the permissions of every given user that are valid today into distinct symbols.
        /// AdmitedPermissions and their Permission must already be loaded on each user.
        /// </summary>
        public List<Dashboard.Data.Models.Permission.SymbolType> GetUserPermissions(List<AppUser> users)
        {
            // list of admited permissions of substitues
            var queryAdministeredPermission = users
                 .SelectMany(s => s.AdmitedPermissions
                                     .Where(x => x.DateFrom <= DateTime.Today && x.DateTo >= DateTime.Today)
                                     .Select(p => p.Permission.Symbol)
                 );

            return queryAdministeredPermission
                .Distinct()
                .ToList();
        }

        public Task<AppUser> GetSupervisor()
        {
            // Returns the untracked supervisor row, or null if none exists.
            return dashboardContext
                .Users
                .AsNoTracking()
                .Where(x => x.UserName == Supervisor.Login)
                .FirstOrDefaultAsync();
        }


        /// <summary>
        /// Updates the existing avatar or inserts one, then saves; it returns true whenever saving
        /// does not throw.
        /// </summary>
        public async Task<bool> ChangeAvatar(AppUser user, byte[] avatar)
        {
            Avatar p = dashboardContext.Avatars.FirstOrDefault(x => x.AppUserId == user.Id);

            if (p != null)
                p.File = avatar;
            else
                dashboardContext.Avatars.Add(
                       new Avatar
                       {
                           File = avatar,
                           AppUserId = user.Id
                       });

            await dashboardContext.SaveChangesAsync();

            return true;
        }

        public async Task SetDefaultAvatar(AppUser user)
        {
            // With no avatar row, nothing is removed and the save has no changes to write.
            Avatar p = dashboardContext.Avatars.FirstOrDefault(x => x.AppUserId == user.Id);

            if (p != null)
                dashboardContext.Avatars.Remove(p);

            await dashboardContext.SaveChangesAsync();
        }


        public Task<AppUser> GetUsersAsync(System.Security.Claims.ClaimsPrincipal user)
        {
            return userManager.GetUserAsync(user);
        }

        /// <summary>
        /// This is a soft delete: the row stays and only IsDeleted is set. An unknown id changes
        /// nothing.
        /// </summary>
        public async Task DeletUserAsync(string userId)
        {
            AppUser aspNetUser = await dashboardContext.Users
                .Where(x => x.Id == userId)
                .FirstOrDefaultAsync();

            if (aspNetUser != null)
                aspNetUser.IsDeleted = true;

            await dashboardContext.SaveChangesAsync();
        }

        public Task<bool> AnyLicense()
        {
            return dashboardContext.Licenses.AnyAsync();
        }

        public Task<bool> AnyUsers()
        {
            // True only if some account other than the supervisor has a confirmed email.
            return dashboardContext.Users
                .Where(x => x.UserName != Supervisor.Login && x.EmailConfirmed)
                .AnyAsync();
        }

        public async Task<bool> CheckPin(string v)
        {
            if (string.IsNullOrEmpty(v))
                return false;

            // Only the most recently activated licence is checked, so pins of older licences are
            // rejected.
            License license = await dashboardContext.Licenses
                .OrderByDescending(x => x.ActivationDate)
                .FirstOrDefaultAsync();

            // The comparison is exact string equality; null or empty input was already rejected
            // above.
            return license != null && license.Pin == v;
        }

        public async Task<bool> HasDashboardPermissionAsync(System.Security.Claims.ClaimsPrincipal claims, Permission.SymbolType symbol)
        {
            var permissions = await GetDashboardPermissionAsync(claims);

            // AD_ADMIN grants every symbol. For example, a cached list holding only AD_ADMIN
            // returns true when asked for DA_EDYCJA.
            if (permissions != null)
                if (permissions.Contains(symbol)
                    || permissions.Contains(Permission.SymbolType.AD_ADMIN)
                    )
                    return true;

            return false;
        }
    }
}
