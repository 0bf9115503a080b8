/*
 * Handles web sign-in and the current user's avatar. TrySignIn runs the local checks first:
 * credentials, sign-in permission and lockout, with Supervisor.Login skipping the first two. It
 * then runs the license-aware password sign-in from SmSignInManager and builds a PermissionModel
 * from permissions, avatar and license state. License-server errors are judged against the local
 * license: with an active license they block sign-in, and with an inactive one they block everyone
 * without AD_ADMIN permission. Avatars are stored as raw bytes decoded from Base64 input, and a
 * default image file is read when none exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Serilog;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Identity;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;

namespace Weldemex.Dashboard.Services
{
    public class UserService : IUserService
    {
        private readonly SmUserManager userManager;
        private readonly IUsersRepository usersRepository;
        private readonly IDashboardRepository dashboardRepository;
        private readonly SmSignInManager signInManager;
        private readonly IPermissionRepository permissionRepository;
        private readonly IConfiguration configuration;
        private readonly IWebHostEnvironment env;
        private readonly ILicenseRepository licenseRepository;

        public UserService(
            SmUserManager userManager,
            IPermissionRepository permissionRepository,
            IConfiguration configuration,
            SmSignInManager signInManager,
            IUsersRepository usersRepository,
            IDashboardRepository dashboardRepository,
            IWebHostEnvironment env,
            ILicenseRepository licenseRepository)
        {
            this.userManager = userManager;
            this.permissionRepository = permissionRepository;
            this.configuration = configuration;
            this.signInManager = signInManager;
            this.usersRepository = usersRepository;
            this.dashboardRepository = dashboardRepository;
            this.env = env;
            this.licenseRepository = licenseRepository;
        }

        public async Task ChangeAvatarAsync(string image)
        {
            // Strips a data-URL prefix, keeping what follows the last comma. For example,
            // "data:image/png;base64,iVBOR" becomes "iVBOR".
            if (image.Contains(','))
            {
                image = image.Substring(image.LastIndexOf(',') + 1);
            }

            // Throws FormatException if the remaining text is not valid Base64, before any user
            // lookup.
            var avatar = Convert.FromBase64String(image);

            var user = await userManager.GetCurrentUserAsync();
            await usersRepository.ChangeAvatar(user, avatar);
        }

        public async Task SetDefaultAvatar()
        {
            var user = await userManager.GetCurrentUserAsync();
            await usersRepository.SetDefaultAvatar(user);
        }

        public async Task<Result<PermissionModel>> TrySignIn(CredentialsModel userCreds)
        {
            // Only null is rejected here. Empty strings go on to the user lookup.
            if (userCreds.UserName == null || userCreds.Password == null)
            {
                return Result<PermissionModel>.Failed("Login i hasło jest wymagane.");
            }

            var user = await userManager.FindByNameAsync(userCreds.UserName);

            // Supervisor.Login skips the local existence and password checks and relies on the
            // license-aware sign-in below.
            if (userCreds.UserName != Supervisor.Login &&
                (user == null || !await userManager.CheckPasswordAsync(user, userCreds.Password)))
            {
                return Result<PermissionModel>.Failed("Błędny login lub hasło.");
            }

            if (userCreds.UserName != Supervisor.Login && !await signInManager.CanSignInAsync(user))
            {
                return Result<PermissionModel>.Failed("Serwer nie zezwala na logowanie.");
            }

            // The lockout check runs before the sign-in attempt, so a locked account gets this
            // message without a new password attempt.
            if (await userManager.IsLockedOutAsync(user))
            {
                return Result<PermissionModel>.Failed("Twoje konto jest zablokowane, skontaktuj się z administratorem.");
            }

            var result = await signInManager.PasswordSignInWithLicenseAsync(userCreds.UserName, userCreds.Password, false, true, ApplicationType.Web);

            if (!result.Succeeded)
            {
                // A license-server message, when present, takes precedence over lockout and
                // not-allowed.
                if (result.IsServerLicenseError && !string.IsNullOrEmpty(result.ServerLicenseError))
                {
                    return Result<PermissionModel>.Failed(result.ServerLicenseError);
                }

                if (result.IsLockedOut)
                {
                    return Result<PermissionModel>.Failed("Twoje konto jest zablokowane. Skontaktuj się z administratorem.");
                }

                if (result.IsNotAllowed)
                {
                    return Result<PermissionModel>.Failed("Serwer ELLATRO BI nie zezwala na logowanie. Sprawdź login i hasło.");
                }
            }

            // The model is built before the license check because that check needs LicenseIsActive
            // and Permissions.
            var model = await GetModelAsync(userCreds, user);

            // Example: a license-server error with an inactive local license and no AD_ADMIN
            // permission fails with the expiry message. A user with AD_ADMIN gets the model
            // instead.
            if (result.IsServerLicenseError)
            {
                if (model.LicenseIsActive)
                {
                    return Result<PermissionModel>.Failed(result.ServerLicenseError);
                }
                else if (!model.Permissions.Any(x => x == Permission.SymbolType.AD_ADMIN.ToString()))
                {
                    return Result<PermissionModel>.Failed("Licencja wygasła. Skontaktuj się z administratorem.");
                }
            }

            // The model is converted to a successful Result<PermissionModel> implicitly.
            return model;
        }

        private async Task<PermissionModel> GetModelAsync(CredentialsModel userCreds, AppUser user)
        {
            // One repository call supplies permissions, teams and users for the user id.
            var (permissions, teams, users) = await permissionRepository.GetUserPermissionsAsync(user.Id);

            var model = new PermissionModel
            {
                UserId = user.Id,
                UserName = userCreds.UserName,
                DisplayName = user.DisplayName,
                Connection = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(configuration.GetConnectionString("DefaultConnection"))),
                Permissions = permissions,
                Teams = teams,
                Users = users,
                Avatar = await GetAvatarAsync(user),
                DefaultDashboard = user.DefaultDashboard,
                LicenseIsActive = await licenseRepository.LicenseIsActive()
            };
            return model;
        }

        private async Task<byte[]> GetAvatarAsync(AppUser user)
        {
            Avatar avatar = await usersRepository.GetAvatarAsync(user.Id);
            var avatarBytes = avatar?.File;
            if (avatarBytes == null)
            {
                // When there is no stored avatar row or file, default.png under WebRootPath is
                // read from disk on each call.
                avatarBytes = System.IO.File.ReadAllBytes(env.WebRootPath + "/img/avatars/default.png");
            }
            return avatarBytes;
        }
    }
}
