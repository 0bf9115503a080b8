/*
 * Loads one user's profile, permission grants, team memberships and substitution links into a view
 * model for an edit form, and writes an edited form back. GetUserDetailsAsync fills dictionaries
 * keyed by permission symbol and by other users' ids. SaveUserDetailsAsync reads those same
 * dictionaries, replaces the tracked user's teams, permissions and substitutes wholesale, toggles
 * Identity lockout, commits once and evicts the cached permission entry. The form therefore has to
 * post back an entry for every other non-deleted user.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;

using Microsoft.Extensions.Caching.Memory;

namespace Weldemex.Dashboard.Repository {
    public class PermissionRepository : IPermissionRepository {
        private readonly ApplicationDbContext context;
        private readonly IUsersRepository usersRepository;
        private readonly UserManager<AppUser> userManager;
        private readonly ILogger<PermissionRepository> logger;
        /// <summary>
        /// Used only to evict a user's permission entry after a save, so the next lookup rebuilds
        /// it from the database.
        /// </summary>
        private readonly IMemoryCache memoryCache;

        public PermissionRepository(ApplicationDbContext dashboardContext, IUsersRepository usersRepository, UserManager<AppUser> userManager,
            ILogger<PermissionRepository> logger, IMemoryCache memoryCache) {
            this.context = dashboardContext;
            this.usersRepository = usersRepository;
            this.userManager = userManager;
            this.logger = logger;
            this.memoryCache = memoryCache;
        }

        /// <summary>
        /// Returns null when no user matches. Otherwise every permission gets an entry in the three
        /// permission dictionaries, and every other non-deleted user gets entries in the six
        /// substitute dictionaries, so the form can index them without key checks.
        /// </summary>
        public async Task<UserDetailsViewModel> GetUserDetailsAsync(string userId) {
            var appUser = await context.Users
                .Include(u => u.Teams)
                .Include(u => u.AdmitedPermissions!)
                .Include(x => x.Avatar)
                .FirstOrDefaultAsync(x => x.Id == userId);

            if (appUser == null) {
                return null!;
            }

            UserDetailsViewModel viewModel = new();
            viewModel.User = appUser;
            // Projects new Team objects carrying only Id and Name for the checkbox list, rather
            // than loading full team entities.
            viewModel.Teams = await context.Teams.Select(c => new Team() { Id = c.Id, Name = c.Name }).ToListAsync();
            viewModel.Permissions = await context.Permissions.OrderBy(x => x.Ordinal).ToListAsync();

            viewModel.PermissionsChecked = new();
            viewModel.PermissionsDateFrom = new();
            viewModel.PermissionsDateTo = new();

            viewModel.AvailableUsers = await usersRepository.GetUsersAsync(u => u.Id != userId && !u.IsDeleted,
                includePermissions: true);

            viewModel.SubstituteFor = new();
            viewModel.SubstituteForFrom = new();
            viewModel.SubstituteForTo = new();

            viewModel.SubstituteBy = new();
            viewModel.SubstituteByFrom = new();
            viewModel.SubstituteByTo = new();

            foreach (var permission in viewModel.Permissions) {
                var userPerm = viewModel.User.AdmitedPermissions!.FirstOrDefault(up => up.Permission!.Symbol == permission.Symbol);
                if (userPerm != null) {
                    viewModel.PermissionsChecked[permission.Symbol] = true;
                    // Sentinel dates written by SetPermissions for an unbounded grant are turned
                    // back into null here, so open ends show as empty fields. Dates are compared
                    // by day, so any DateFrom on the same day as DateTime.MinValue counts as
                    // unbounded.
                    viewModel.PermissionsDateFrom[permission.Symbol] = userPerm.DateFrom.Date > DateTime.MinValue.Date ? userPerm.DateFrom : null;
                    viewModel.PermissionsDateTo[permission.Symbol] = userPerm.DateTo.Date < DateTime.MaxValue.Date ? userPerm.DateTo : null;
                } else {
                    viewModel.PermissionsChecked[permission.Symbol] = false;
                    viewModel.PermissionsDateFrom[permission.Symbol] = null;
                    viewModel.PermissionsDateTo[permission.Symbol] = null;
                }
            }

            // One query loads every substitution where this user is on either side. For each other
            // user, SubstituteFor reflects the first row whose For is that user and SubstituteBy
            // the first whose By is that user.
            var subs = await this.context.Substitutes.Include(x => x.For).Include(x => x.By).Where(s => s.For.Id == userId || s.By.Id == userId).ToListAsync();
            foreach (var user in viewModel.AvailableUsers) {
                var subFor = subs.FirstOrDefault(s => s.For?.Id == user.Id);
                viewModel.SubstituteFor[user.Id] = subFor != null;
                viewModel.SubstituteForFrom[user.Id] = subFor?.DateFrom;
                viewModel.SubstituteForTo[user.Id] = subFor?.DateTo;

                var subBy = subs.FirstOrDefault(s => s.By?.Id == user.Id);
                viewModel.SubstituteBy[user.Id] = subBy != null;
                viewModel.SubstituteByFrom[user.Id] = subBy?.DateFrom;
                viewModel.SubstituteByTo[user.Id] = subBy?.DateTo;
            }

            return viewModel;
        }

        /// <summary>
        /// Save small profile change (avatar, name)
        /// </summary>
        public async Task SaveUserProfileAsync(string id, string avatar, string name) {
            // Commits with synchronous SaveChanges and leaves the permission cache alone, since
            // only the name and the avatar change.
            var appUser = await this.context.Users.Include(x => x.Avatar).FirstOrDefaultAsync(x => x.Id == id);
            appUser.DisplayName = name;

            SetAvatar(avatar, appUser);

            this.context.SaveChanges();
        }

        public async Task<bool> SaveUserDetailsAsync(UserDetailsViewModel viewModel) {
            var bindedUser = viewModel.User;   //dane otrzymane z modelu (formularza)
            // Teams, grants with their Permission and the avatar are included so that the Set*
            // helpers can replace them in place. SetPermissions needs Permission.Symbol to check
            // for the admin grant.
            var appUser = await this.context.Users.Include(u => u.Teams).Include(u => u.AdmitedPermissions!).ThenInclude(x => x.Permission).Include(x => x.Avatar).FirstOrDefaultAsync(u => u.Id
                == bindedUser.Id); //istniejacy w bazie user

            if (appUser == null) {
                throw new Exception("AppUser not found.");
            }

            appUser.DisplayName = viewModel.User.DisplayName;

            // These helpers only stage changes on the context. If one of them throws, for reversed
            // dates or for the last admin, nothing has been written yet.
            SetAvatar(viewModel.NewAvatar, appUser);
            await this.SetTeams(bindedUser.CheckedTeamsIds, appUser);
            await this.SetPermissions(viewModel, appUser);
            await this.SetSubstitutes(viewModel, appUser);

            // Lockout changes only when the form's Block flag disagrees with the current state.
            // For example, Block true on a user who is not locked calls DisableUser.
            if (bindedUser.Block && !(await this.userManager.IsLockedOutAsync(appUser))) {
                // Disable user
                await this.DisableUser(appUser);
            } else if (!bindedUser.Block && await this.userManager.IsLockedOutAsync(appUser)) {
                // Enable user
                await this.EnableUser(appUser);
            }

            await this.context.SaveChangesAsync();

            // Evicted after the commit, so a later permission lookup for this user reads the new
            // grants.
            memoryCache.Remove(Permission.CacheKey(appUser.Id));
            return true;
        }

        /// <summary>
        /// Replaces every substitution row that touches the user. A checked SubstituteFor[x] makes
        /// a row with SubForId x and SubById this user, and SubstituteBy[x] the reverse. The loop
        /// runs over the same user list that GetUserDetailsAsync used.
        /// </summary>
        private async Task SetSubstitutes(UserDetailsViewModel viewModel, AppUser appUser) {
            var users = await usersRepository.GetUsersAsync(u => u.Id != appUser.Id && !u.IsDeleted, includePermissions: true);
            var userSubs = await this.context.Substitutes.Where(s => s.For.Id == appUser.Id || s.By.Id == appUser.Id).ToListAsync();

            var newUserSubs = new List<Substitute>();

            foreach (var user in users) {
                if (viewModel.SubstituteFor[user.Id]) {
                    newUserSubs.Add(new Substitute() { SubForId = user.Id, SubById = appUser.Id, DateFrom = viewModel.SubstituteForFrom[user.Id], DateTo = viewModel.SubstituteForTo[user.Id] });
                }
                if (viewModel.SubstituteBy[user.Id]) {
                    newUserSubs.Add(new Substitute() { SubForId = appUser.Id, SubById = user.Id, DateFrom = viewModel.SubstituteByFrom[user.Id], DateTo = viewModel.SubstituteByTo[user.Id] });
                }
            }

            // A null date compared with anything gives false, so open-ended rows pass. This check
            // runs before RemoveRange, so a failure leaves the existing rows staged unchanged.
            if (newUserSubs.Any(s => s.DateFrom > s.DateTo))
                throw new Exception("Substitution can't DateFrom > DateTo");

            this.context.Substitutes.RemoveRange(userSubs);
            this.context.Substitutes.AddRange(newUserSubs);
        }

        /// <summary>
        /// Only checked symbols are looked up. Symbols with no Permission row drop out of the
        /// query. Empty dates become DateTime.MinValue or MaxValue, the unbounded sentinels that
        /// GetUserDetailsAsync maps back to null.
        /// </summary>
        private async Task SetPermissions(UserDetailsViewModel viewModel, AppUser appUser) {
            var permissionSymbols = viewModel.PermissionsChecked.Where(x => x.Value).Select(x => x.Key).ToList(); //only checked permissions
            var permissions = await this.context.Permissions.Where(p => permissionSymbols.Contains(p.Symbol)).ToListAsync(); //from database
            var permissionsToAdmit = permissions.Select(p => {
                var up = new UserPermission() { Permission = p };
                up.DateFrom = viewModel.PermissionsDateFrom[p.Symbol] ?? DateTime.MinValue;
                up.DateTo = viewModel.PermissionsDateTo[p.Symbol] ?? DateTime.MaxValue;
                return up;
            }).ToList(); //from binded user (form)

            if (permissionsToAdmit.Any(p => p.DateFrom > p.DateTo))
                throw new Exception("Permission can't DateFrom > DateTo");

            // Last-admin guard: if the user holds AD_ADMIN and the form drops it, the change
            // throws SmException unless another user besides the Supervisor login holds it. For
            // example, if A and Supervisor are the only admins, unchecking A's admin grant is
            // refused.
            if (appUser.AdmitedPermissions!.Any(p => p.Permission!.Symbol == Permission.SymbolType.AD_ADMIN)) { //Pozbawianie siebie uprawnienia administratora.
                if (!permissionsToAdmit.Any(p => p.Permission!.Symbol == Permission.SymbolType.AD_ADMIN)) {
                    if (!context.Users.Any(u => u.UserName != Supervisor.Login && u.AdmitedPermissions!.Any(x => x.Permission!.Symbol == Permission.SymbolType.AD_ADMIN && x.UserId != appUser.Id))) {
                        throw new SmException("Nie można usunąć uprawnienia Administrator ponieważ nie ma innego użytkownika z takim uprawnieniem.");
                    }
                }
            }
            // The whole grant list is replaced, so the dates of permissions that stayed checked
            // are rewritten from the form too.
            appUser.AdmitedPermissions!.Clear();
            appUser.AdmitedPermissions.AddRange(permissionsToAdmit);
        }

        /// <summary>
        /// A null list means no team was checked, so the user ends up with no teams. Ids that match
        /// no team are ignored.
        /// </summary>
        private async Task SetTeams(List<int> checkedTeamsIds, AppUser appUser) {
            appUser.Teams.Clear();  //before it clean up old

            if (checkedTeamsIds != null) {
                var bindedTeams = await this.context.Teams.Where(c => checkedTeamsIds.Contains(c.Id)).ToListAsync();
                foreach (var bindedTeam in bindedTeams) {
                    appUser.Teams.Add(bindedTeam);
                }
            }
        }

        /// <summary>
        /// Accepts raw base64 or a data URL, cutting everything up to the last comma, so
        /// "data:image/png;base64,AAAA" becomes "AAAA". A null or empty string keeps the current
        /// avatar. Convert.FromBase64String throws FormatException on invalid input.
        /// </summary>
        private static void SetAvatar(string avatar, AppUser appUser) {
            if (!string.IsNullOrEmpty(avatar)) {
                if (avatar.Contains(',') == true) {
                    avatar = avatar.Substring(avatar.LastIndexOf(',') + 1);
                }

                if (appUser.Avatar == null) {
                    appUser.Avatar = new Avatar();
                }

                appUser.Avatar.File = Convert.FromBase64String(avatar);
            }
        }

        /// <summary>
        /// A lockout end of DateTimeOffset.MaxValue locks the user indefinitely. IsLockedOutAsync
        /// also requires lockout to be enabled for the user, so a successful set can still read as
        /// unlocked, which is the case the warning logs.
        /// </summary>
        public async Task DisableUser(AppUser appUser) {
            var result = await userManager.SetLockoutEndDateAsync(appUser, DateTimeOffset.MaxValue);

            if (result.Succeeded) {
                var isLocked = await userManager.IsLockedOutAsync(appUser);
                if (!isLocked) {
                    logger.LogWarning("Could not lock out user '" + appUser.DisplayName + "'");
                }
            }
        }

        /// <summary>
        /// A null lockout end clears the lockout. A failed result is not logged; only a success
        /// that still reads as locked is.
        /// </summary>
        public async Task EnableUser(AppUser appUser) {
            var result = await userManager.SetLockoutEndDateAsync(appUser, null);

            if (result.Succeeded) {
                var isLocked = await userManager.IsLockedOutAsync(appUser);
                if (isLocked) {
                    logger.LogWarning("Could not unlock user '" + appUser.DisplayName + "'");
                }
            }
        }

        /// <summary>
        /// Returns the permission symbols as strings, the distinct team ids and the distinct user
        /// ids, taken across every user that GetUserWithSubstitutesAsync returns for this id.
        /// </summary>
        public async Task<(IEnumerable<string>, IEnumerable<int>, IEnumerable<string>)> GetUserPermissionsAsync(string userId) {
            var users = await this.usersRepository.GetUserWithSubstitutesAsync(userId);
            var userPermissions = this.usersRepository.GetUserPermissions(users);
            return
            (
                userPermissions.Select(x => x.ToString()),
                users.SelectMany(x => x.Teams.Select(b => b.Id)).Distinct(),
                users.Select(x => x.Id).Distinct()
            );
        }

        /// <summary>
        /// Grants the four view symbols by PermissionId, skipping any symbol with no Permission
        /// row. Always returns true. The grants are written only if invitedUser is tracked by this
        /// context.
        /// </summary>
        public async Task<bool> AddDefaultPermissionAsync(AppUser invitedUser) {
            var defalut = new List<Permission.SymbolType> { Permission.SymbolType.DA_PODGLAD, Permission.SymbolType.AN_PODGLAD, Permission.SymbolType.AR_PODGLAD, Permission.SymbolType.RA_PODGLAD };
            foreach (var permission in this.context.Permissions.Where(x => defalut.Contains(x.Symbol)).ToList()) {
                invitedUser.AdmitedPermissions!.Add(new UserPermission() { PermissionId = permission.Id });
            }

            await this.context.SaveChangesAsync();

            return true;
        }

        /// <summary>
        /// Requires an AD_ADMIN Permission row. Always returns true once the save succeeds.
        /// </summary>
        public async Task<bool> AddAdminPermissionAsync(AppUser invitedUser) {
            var adminPermission = this.context.Permissions.FirstOrDefault(x => x.Symbol == Permission.SymbolType.AD_ADMIN);
            invitedUser.AdmitedPermissions!.Add(new UserPermission() { PermissionId = adminPermission!.Id });

            await this.context.SaveChangesAsync();
            return true;
        }
    }
}
