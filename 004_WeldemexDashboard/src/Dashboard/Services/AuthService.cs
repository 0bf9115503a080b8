/*
 * Authentication helpers for clients. CheckConnectionAsync reports whether a licence is active and
 * whether any users exist. RefreshAsync keeps the current user's desktop session alive by renewing
 * the sign-in and stamping its last activity. The session update is persisted through the session
 * repository.
 */
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Identity;
using Weldemex.Dashboard.Repository;
using System;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services
{
    public class AuthService : IAuthService
    {
        private readonly SmUserManager _userManager;
        private readonly SmSignInManager _signInManager;
        private readonly ISessionRepository sessionRepository;
        private readonly ILogger<AuthService> logger;
        private readonly IUsersRepository usersRepository;
        private readonly ILicenseRepository licenseRepository;

        public AuthService(SmSignInManager _signInManager,
            SmUserManager _userManager,
            ISessionRepository sessionRepository,
            ILogger<AuthService> logger,
            IUsersRepository usersRepository,
            ILicenseRepository licenseRepository)
        {
            this._signInManager = _signInManager;
            this._userManager = _userManager;
            this.sessionRepository = sessionRepository;
            this.logger = logger;
            this.usersRepository = usersRepository;
            this.licenseRepository = licenseRepository;
        }

        /// <summary>
        /// The two checks are awaited in turn and combined into one result object.
        /// </summary>
        public async Task<Models.Dto.CheckConnection> CheckConnectionAsync()
        {
            return new Models.Dto.CheckConnection
            {
                LicenseIsActive = await licenseRepository.LicenseIsActive(),
                AnyUsers = await usersRepository.AnyUsers()
            };
        }

        /// <summary>
        /// Throws when no user is signed in. Returns false, through Result's implicit bool
        /// conversion, when the user has no desktop session. Otherwise it returns true after
        /// refreshing.
        /// </summary>
        public async Task<Models.Result> RefreshAsync()
        {
            var user = await _userManager.GetCurrentUserAsync();

            if (user == null)
            {
                throw new Exception("User not found.");
            }

            var session = await sessionRepository.GetDesktopSession(user);

            if (session == null)
            {
                return false;
            }

            // The sign-in is refreshed before the activity timestamp is saved. A session that was
            // found therefore always gets both updates in one call.
            await _signInManager.RefreshSignInAsync(user);

            // Stored in UTC so the value does not depend on the server's time zone.
            session.LastActivity = DateTimeOffset.UtcNow;

            await sessionRepository.SaveChangesAsync();

            logger.LogTrace("Success refresh desktop session.");

            return true;
        }
    }
}
