/*
 * Extends the Identity sign-in manager so that a login also needs a token from the license
 * service. The entry method finds the user by the e-mail used as user name and then branches. The
 * Supervisor.Login account is checked only against the license server. Other users must pass the
 * local password and lockout check first, and then either reuse the token of an existing non-admin
 * session or obtain a new one from the license server. Every successful path ends in
 * SignInWithClaimsAsync with Token, RefreshToken, ExpireTokenDate and ApplicationType claims, and
 * failures come back as SmSignInResult carrying either the Identity flags or the license error.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services;
using Weldemex.Dashboard.Services.License;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Identity
{
    public class SmSignInManager : SignInManager<AppUser>
    {
        /// <summary>
        /// Performs the remote Login that yields Token and RefreshToken for both supervisor and
        /// regular users.
        /// </summary>
        private readonly ILicenseService licenseService;
        /// <summary>
        /// Source of a user's stored sessions; a non-admin session lets a regular user sign in
        /// without a new license-server login.
        /// </summary>
        private readonly ISessionRepository sessionRepository;

        public SmSignInManager(
            UserManager<AppUser> userManager,
            IHttpContextAccessor contextAccessor,
            IUserClaimsPrincipalFactory<AppUser> claimsFactory,
            IOptions<IdentityOptions> optionsAccessor,
            ILogger<SignInManager<AppUser>> logger,
            IAuthenticationSchemeProvider schemes,
            IUserConfirmation<AppUser> confirmation,
            ILicenseService licenseService,
            ISessionRepository sessionRepository
            ) : base(userManager, contextAccessor, claimsFactory, optionsAccessor, logger, schemes, confirmation)
        {
            this.licenseService = licenseService;
            this.sessionRepository = sessionRepository;
        }


        /// <summary>
        /// When no user matches, the result has only Succeeded false with no lockout or license
        /// flags; applicationType defaults to Web and ends up in the ApplicationType claim.
        /// </summary>
        internal async Task<SmSignInResult> PasswordSignInWithLicenseAsync(string email, string password,
            bool rememberMe, bool lockoutOnFailure, ApplicationType applicationType = ApplicationType.Web)
        {
            // Every branch below overwrites this; the helpers receive it but assign their own
            // result.
            SmSignInResult result = null;
            // The e-mail is looked up as a user name, so an account is found only if its user name
            // equals the e-mail passed in.
            var user = await UserManager.FindByNameAsync(email);
            if (user == null)
            {
                result = new SmSignInResult(false);
            }
            else if (Supervisor.Login == email)
            {
                // lockoutOnFailure is not passed on, so failed supervisor attempts never touch the
                // local lockout counter.
                result = await SupervisorSignInAsync(email, password, rememberMe, applicationType, result, user);
            }
            else
            {
                // Regular users go through the local password check before any session or
                // license-server step.
                result = await AppUserSignInAsync(email, password, rememberMe, lockoutOnFailure, applicationType, result, user);
            }

            return result;
        }

        private async Task<SmSignInResult> AppUserSignInAsync(string email, string password, bool rememberMe, bool lockoutOnFailure,
            ApplicationType applicationType, SmSignInResult result, AppUser user)
        {
            // Checks the local password and, when lockoutOnFailure is true, counts a failure
            // toward lockout; the license server is contacted only after this passes.
            var signInResult = await CheckPasswordSignInAsync(user, password, lockoutOnFailure);
            if (!signInResult.Succeeded)
            {
                // Copies the lockout, not-allowed and two-factor flags so callers can react to
                // them.
                return new SmSignInResult(signInResult);
            }
            
            var sessions = await this.sessionRepository.GetUserSessions(user.Id);
            // Any stored session not marked as admin qualifies; FirstOrDefault below takes the
            // first such entry in the order the repository returns them.
            if (sessions.Any(x => x.AdminSession == false))
            {
                var adminSession = sessions.FirstOrDefault(x => x.AdminSession == false);

                // Copies the session's stored token, refresh token and expiry into the claims
                // without calling the license server.
                await SignInAsync(rememberMe, applicationType, user, adminSession.Token, adminSession.RefreshToken, adminSession.TokenExpire);
                result = new SmSignInResult(true);
            }
            else
            {
                // zaloguj użytkownika oraz pobierz z serwera token
                var loginResponse = await licenseService.Login(email, password);
                if (loginResponse.Success)
                {
                    // The expiry is set locally to 15 minutes from now, e.g. a login at 10:00 gets
                    // ExpireTokenDate 10:15 local time, whatever the server returned.
                    await SignInAsync(rememberMe, applicationType, user, loginResponse.Data.Token, loginResponse.Data.RefreshToken, DateTime.Now.AddMinutes(15));
                    result = new SmSignInResult(true);
                }
                else
                {
                    // Carries the server's message and code; a correct local password alone does
                    // not sign the user in.
                    result = SmSignInResult.GetLicenseErrorResult(loginResponse.Message, loginResponse.ErrorCode);
                }
            }
            return result;
        }

        /// <summary>
        /// Shared by both regular-user branches; every claim value must be non-null, since Claim
        /// rejects null values.
        /// </summary>
        private Task SignInAsync(bool rememberMe, ApplicationType applicationType, AppUser user, string token, string refreshToken, DateTime tokenExpire)
        {
            // ExpireTokenDate is written with DateTime.ToString(), which uses the current
            // culture's format, so whatever parses it back must use the same culture.
            return SignInWithClaimsAsync(user, rememberMe, new List<System.Security.Claims.Claim>()
            {
                new System.Security.Claims.Claim("Token", token),
                new System.Security.Claims.Claim("RefreshToken", refreshToken),
                new System.Security.Claims.Claim("ExpireTokenDate", tokenExpire.ToString()),
                new System.Security.Claims.Claim("ApplicationType", applicationType.ToString())
            });
        }

        /// <summary>
        /// No local password or lockout check happens here; the license server's answer alone
        /// decides the outcome.
        /// </summary>
        private async Task<SmSignInResult> SupervisorSignInAsync(string email,
            string password, bool rememberMe, ApplicationType applicationType, SmSignInResult result, AppUser user)
        {
            // na siłę zaloguj; zaloguj użytkownika oraz pobierz z serwera token
            var loginResponse = await licenseService.Login(email, password);
            if (loginResponse.Success)
            {
               
                // Same four claims as SignInAsync, but a missing RefreshToken becomes an empty
                // string so the Claim can still be created.
                await SignInWithClaimsAsync(user, rememberMe, new List<System.Security.Claims.Claim>()
                {
                    new System.Security.Claims.Claim("Token", loginResponse.Data.Token),
                    new System.Security.Claims.Claim("RefreshToken", loginResponse.Data.RefreshToken ?? ""),
                    new System.Security.Claims.Claim("ExpireTokenDate", DateTime.Now.AddMinutes(15).ToString()),
                    new System.Security.Claims.Claim("ApplicationType", applicationType.ToString())
                });

                result = new SmSignInResult(true);
            }
            else
            {
                result = SmSignInResult.GetLicenseErrorResult(loginResponse.Message, loginResponse.ErrorCode);
            }

            return result;
        }

        /// <summary>
        /// Signs in with a single AdminSession claim whose value is "True", the casing
        /// bool.ToString produces, and adds no token claims.
        /// </summary>
        internal Task SignInAdminWithClaimAsync(AppUser user, bool rememberMe)
        {
            // hack! superviser edytuje użytkownika, musimy mu doadć jeszcze informację o adminstracji
            // przy sprawdzaniu sesji RefreshSessionValidatorAsync nie zostanie sprawdzony token z serwera licencji
            // a co za tym idzie, jeżeli z jakiegoś powodu nie zostanie rozwiązana sesja użytkownika,
            // po jej przedłuzeniu zostanie automatycznie rozwiązana
            return SignInWithClaimsAsync(user, rememberMe, new List<System.Security.Claims.Claim>()
                {
                    new System.Security.Claims.Claim("AdminSession", true.ToString())
                });
        }

        /// <summary>
        /// Only awaits the base sign-out; no session record change or license-server logout happens
        /// here.
        /// </summary>
        public override async Task SignOutAsync()
        {
            await base.SignOutAsync();
        }
    }
}
