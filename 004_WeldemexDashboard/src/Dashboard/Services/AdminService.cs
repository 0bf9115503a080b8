/*
 * Implements administrative operations for the dashboard: user and team management, session
 * termination, license activation, and sending installer and invitation emails. Most methods
 * forward directly to a repository or the user manager. The logic that combines several
 * collaborators is in license activation, session killing and invitations. Activation logs into
 * the license service as the supervisor account and stores the returned tokens before activating
 * with a PIN. Killing a session removes it from the store, logs out of the license service when it
 * was the user's last session, and notifies desktop clients over SignalR. Invitations create a
 * passwordless account if needed and mail a link carrying an email confirmation token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Microsoft.AspNetCore.Identity;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Identity;
using Microsoft.AspNetCore.WebUtilities;
using Weldemex.Dashboard.Services.Email;
using Microsoft.AspNetCore.Mvc;
using Weldemex.Dashboard.Services.License;
using Microsoft.AspNetCore.SignalR;

namespace Weldemex.Dashboard.Services
{
    /// <summary>
    /// Holds no state beyond the injected collaborators, so each call depends only on its arguments
    /// and on what those collaborators return.
    /// </summary>
    public class AdminService : IAdminService
    {
        private readonly IPermissionRepository permissionRepository;
        private readonly SmUserManager userManager;
        private readonly ITemplateEmailSender emailSender;
        private readonly ITeamsRepository teamsRepository;
        private readonly IUsersRepository usersRepository;
        private readonly ILicenseRepository licenseRepository;
        private readonly ILogger<AdminService> logger;
        /// <summary>
        /// Handles login, activation and logout calls, so both ActivateLicense and KillSessionAsync
        /// depend on it.
        /// </summary>
        private readonly ILicenseService licenseClient;
        private readonly ISessionRepository sessionRepository;
        /// <summary>
        /// Typed SignalR hub context that lets this service push SessionKill messages to a user's
        /// connections from outside a hub method.
        /// </summary>
        private readonly IHubContext<MainHub, IMainHubClient> hubcontext;

        public AdminService(
            IPermissionRepository permissionRepository,
            SmUserManager userManager,
            ITemplateEmailSender emailSender,
            ITeamsRepository teamsRepository,
            IUsersRepository usersRepository,
            ILicenseRepository licenseRepository,
            ILogger<AdminService> logger,
            ILicenseService licenseClient,
            ISessionRepository sessionRepository,
            IHubContext<MainHub, IMainHubClient> hubcontext)
        {
            this.permissionRepository = permissionRepository;
            this.userManager = userManager;
            this.emailSender = emailSender;
            this.teamsRepository = teamsRepository;
            this.usersRepository = usersRepository;
            this.licenseRepository = licenseRepository;
            this.logger = logger;
            this.licenseClient = licenseClient;
            this.sessionRepository = sessionRepository;
            this.hubcontext = hubcontext;
        }
        /// <summary>
        /// Order matters here. The supervisor must exist, and if it does not, an exception is
        /// thrown rather than a failed Result. Login must then succeed. Its token and refresh token
        /// are saved on the supervisor before activation, so they stay stored even when activation
        /// fails. Activation uses the NIP read from the license repository plus the caller's PIN;
        /// the model parameter is not read.
        /// </summary>
        public async Task<Result> ActivateLicense(ActivateLicenseViewModel model, string pin)
        {
            var user = await userManager.FindByNameAsync(Supervisor.Login);

            if (user == null)
            {
                throw new Exception("Supervisor not found");
            }

            var loginResult = await licenseClient.Login(Supervisor.Login, Supervisor.Password);

            if (!loginResult.Success)
            {
                return Result.Failed(loginResult.Message);
            }

            await licenseRepository.UpdateLicenseTokenAsync(user, loginResult.Data.Token, loginResult.Data.RefreshToken);

            var activateResult = await licenseClient.ActivateAsync(await licenseRepository.GetNIPAsync(), pin, user);

            if (!activateResult.Succeeded)
            {
                // Every activation failure gets this fixed message, whereas a login failure passes
                // the service's own message through.
                return Result.Failed("Nie można pobrać informacji o licencji, sprawdź PIN.");
            }
            // Relies on a conversion from bool to Result to report success.
            return true;
        }

        public Task AddUserToTeamAsync(string userId, int teamId)
        {
            return teamsRepository.AddUserToTeamAsync(userId, teamId);
        }


        public Task DeleteTeamAsync(int id)
        {
            return teamsRepository.DeleteTeamAsync(id);
        }

        public Task<IdentityResult> DeleteUserAsync(AppUser user)
        {
            // Only the Id of the given user is used; it is passed to the custom manager's
            // DeletUserAsync together with DateTimeOffset.MaxValue and false.
            return userManager.DeletUserAsync(user.Id, DateTimeOffset.MaxValue, false);
        }

        public Task EditOrAddTeamAsync(Team team)
        {
            return teamsRepository.EditOrAddTeamAsync(team);
        }

        public Task<Data.Models.License> GetActiveLicense()
        {
            return licenseRepository.GetActiveLicense();
        }

        public Task<List<Data.Models.License>> GetAllLicensesAsync()
        {
            return licenseRepository.GetList();
        }
        public Task<List<UserSession>> GetSessionsAsync(string userId)
        {
            return sessionRepository.GetUserSessions(userId);
        }

        /// <summary>
        /// Teams are loaded together with their members, while AllUsers is a separate list with its
        /// own filter flags. The two queries are awaited one after the other.
        /// </summary>
        public async Task<TeamsViewModel> GetTeamsViewModelAsync()
        {
            var model = new TeamsViewModel
            {
                Teams = await teamsRepository.GetTeamsWithUsers(),
                AllUsers = await usersRepository.GetUsersAsync(null, true, false, false, false, true)
            };
            return model;
        }

        public Task<UserDetailsViewModel> GetUserDetailsAsync(string id)
        {
            return permissionRepository.GetUserDetailsAsync(id);
        }

        public async Task<UsersViewModel> GetViewModelAsync()
        {
            var model = new UsersViewModel
            {
                Users = await usersRepository.GetUsersAsync(null, false, false, false, true, true),
                Substitutes = await usersRepository.GetSubstitutes(),
                Teams = await teamsRepository.GetTeamsAsync()
            };

            return model;
        }
        /// <summary>
        /// Looks up the session's owner along with that owner's sessions. If the owner or a
        /// matching session is missing, the method returns without changing anything or sending a
        /// notification.
        /// </summary>
        public async Task KillSessionAsync(UserSession session)
        {
            var user = await sessionRepository.GetUserSessions(session);

            var clientSession = user?.Sessions.FirstOrDefault(x => x.Id == session.Id);

            if (clientSession != null)
            {
                // Remove only marks the session for deletion; nothing is persisted until
                // SaveChangesAsync runs.
                sessionRepository.Remove(clientSession);

                // Example: a user has sessions A and B. Killing A leaves B, so the removal is
                // saved at once. Killing the only remaining session first logs its token out of
                // the license service, and the removal is saved only if that logout returns true.
                if (!user.Sessions.Any(x => x.Id != clientSession.Id))
                {
                    logger.LogTrace($"KillSession userId = {user.Id} sessionId = {clientSession.Id}.");

                    var result = await licenseClient.Logout(clientSession.Token);

                    if (result)
                    {
                        await sessionRepository.SaveChangesAsync();
                    }
                }
                else
                {
                    await sessionRepository.SaveChangesAsync();
                }
            }
            else
            {
                return;
            }

            // Only desktop sessions receive a push message, and it is sent whether or not the
            // removal above was saved.
            if (clientSession.ApplicationType == ApplicationType.Desktop)
            {
                // The sender name comes from the admin performing the kill; if there is no current
                // user, the notification is skipped.
                var currentUser = await userManager.GetCurrentUserAsync();

                if (currentUser == null)
                {
                    return;
                }

                // Falls back to the affected user's email when the admin's display name is empty.
                var name = !string.IsNullOrEmpty(currentUser.DisplayName) ? currentUser.DisplayName : user.Email;

                // Sent to every connection SignalR associates with the affected user's id, not to
                // the admin.
                await hubcontext.Clients.User(user.Id).SessionKill($"Twoja sesja została zakończona przez {name}.");
            }

        }

        public Task SaveTeamsUsersAsync(List<Team> teams)
        {
            return teamsRepository.SaveTeamsUsersAsync(teams);
        }

        public Task<bool> SaveUserDetailsAsync(UserDetailsViewModel bindedModel)
        {
            return permissionRepository.SaveUserDetailsAsync(bindedModel);
        }
        /// <summary>
        /// Builds the links from the incoming request's scheme, host and port, so the email points
        /// back at the same site. An unknown user id yields an error toast and no email.
        /// </summary>
        public async Task<IActionResult> SendInstallationAsync(UsersRequestViewModel viewModel, HttpRequest request)
        {
            var user = await userManager.FindByIdAsync(viewModel.UserId);

            if (user != null)
            {
                var uriB = new UriBuilder(request.Scheme, request.Host.Host);

                if (request.Host.Port.HasValue)
                {
                    uriB.Port = request.Host.Port.Value;
                }

                // This first ToString gives the site root. The same builder is then reused with
                // the download path, so both URLs share the same scheme, host and port.
                var url = uriB.ToString();

                uriB.Path = "api/User/DownloadDesktop";

                var pathUrl = uriB.ToString();

                await emailSender.SendTemplateInstallationAsync(user.Email, user.DisplayName, viewModel.Message, url, pathUrl);
            }
            else
            {
                return Toastr.ToastrResult("Nie udało się wysłać instalatora, nie znaleziono użytkownika.", Toastr.MessageType.Error);
            }
            return Toastr.ToastrResult("Pomyślnie wysłano instalator.", Toastr.MessageType.Success);
        }
        public async Task<Microsoft.AspNetCore.Mvc.JsonResult> SendInviteAsync(UsersRequestViewModel viewModel, HttpRequest request)
        {
            // Looks the user up by name because invited accounts use the email as their user name.
            // For an existing account, the method continues only when SendAgain is set, which
            // issues a fresh confirmation token to that account.
            var invitedUser = await userManager.FindByNameAsync(viewModel.Email);

            if (invitedUser != null && !viewModel.SendAgain)
            {
                return Toastr.ToastrResult("Użytkownik z takim adresem email już istnieje.", Toastr.MessageType.Warning);
            }

            if (invitedUser == null)
            {
                // First and last names are left empty, the display name is the email, and
                // LicenseServerConfirmed is set to true at creation.
                invitedUser = new AppUser() { FirstName = "", LastName = "", UserName = viewModel.Email, DisplayName = viewModel.Email, Email = viewModel.Email, LicenseServerConfirmed = true };

                var registered = await Register(invitedUser);

                if (!registered)
                {
                    return Toastr.ToastrResult("Nie udało się dodać użytkownika.", Toastr.MessageType.Error);
                }
            }

            var code = await userManager.GenerateEmailConfirmationTokenAsync(invitedUser);

            // Base64Url encoding makes the token safe to carry in a query string, so it has to be
            // decoded back before it can be verified.
            var codeB64 = WebEncoders.Base64UrlEncode(Encoding.UTF8.GetBytes(code));

            // The email is escaped separately with EscapeDataString, while the code is already
            // URL-safe.
            var uriB = new UriBuilder()
            {
                Scheme = request.Scheme,
                Host = request.Host.Host,
                Path = "/Identity/Account/Register",
                Query = $"email={Uri.EscapeDataString(invitedUser.Email)}&code={codeB64}"
            };

            if (request.Host.Port.HasValue)
            {
                uriB.Port = request.Host.Port.Value;
            }
            await emailSender.SendTemplateAccountRegisterAsync(invitedUser.Email, uriB.ToString());

            return Toastr.ToastrResult("Wysłano zaproszenie.", Toastr.MessageType.Success);
        }

        /// <summary>
        /// Creates the account with no password, then adds default permissions, and returns true
        /// only if both steps succeed. The steps are not undone together: if the permission step
        /// fails, the account created first remains. Any exception is logged and reported as false,
        /// so the caller only shows its error toast.
        /// </summary>
        private async Task<bool> Register(AppUser invitedUser)
        {
            try
            {
                var result = await userManager.CreateAsync(invitedUser);

                if (!result.Succeeded)
                {
                    return false;
                }

                var permissionResult = await permissionRepository.AddDefaultPermissionAsync(invitedUser);

                return permissionResult;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while trying to register user using LicenseClient: " + ex.Message);
                return false;
            }
        }
    }
}
