/*
 * Serves the administration area, where admins manage users and their sessions, teams, permissions
 * and the license. Every action requires the RequireAplicationAdmin policy. Each action hands the
 * work to IAdminService and turns the outcome into one of four things: a full view, a partial view
 * for refreshing a list, a redirect, or a toastr message result. Some actions that change data
 * check IsDemo() first and refuse in demo mode. These are deleting users, killing sessions,
 * editing permissions and sending invites or installers. Exceptions are caught per action and
 * logged; reads answer with BadRequest, while writes answer with an error toastr or a redirect.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;
using static Weldemex.Dashboard.Models.ViewModel.Toastr;
using Weldemex.Dashboard.Services;

namespace Weldemex.Dashboard.Controllers
{
    /// <summary>
    /// Applies to every action in the controller, the read-only GET views included.
    /// </summary>
    [Authorize(Policy = "RequireAplicationAdmin")]
    public class AdminController : Controller
    {
        private readonly IAdminService service;
        private readonly ILogger<AdminController> logger;
        /// <summary>
        /// The environment is consulted only for the demo-mode checks; all data work goes through
        /// service.
        /// </summary>
        private readonly IWebHostEnvironment webHostEnvironment;

        public AdminController(ILogger<AdminController> logger, IWebHostEnvironment webHostEnvironment, IAdminService service)
        {
            this.logger = logger;
            this.webHostEnvironment = webHostEnvironment;
            this.service = service;
        }

        /// <summary>
        /// The admin landing page is the user list.
        /// </summary>
        public IActionResult Index()
        {
            return RedirectToAction("Users");
        }

        /// <summary>
        /// Answers with a toastr result rather than a page. A false result.Succeeded and a caught
        /// exception both fall through to the same generic failure message, so the client cannot
        /// tell them apart.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteUser(AppUser user)
        {
            try
            {
                // In demo mode the delete is refused before the service is called.
                if (webHostEnvironment.IsDemo())
                {
                    return this.ToastrResult("Opcja jest niedostępna w wersji demo.", MessageType.Error);
                }

                var result = await service.DeleteUserAsync(user);
                if (result.Succeeded)
                {
                    return this.ToastrResult("Usunięto użytkownika.", MessageType.Success);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return this.ToastrResult("Nie można usunąć użytkownika.", MessageType.Error);
        }

        /// <summary>
        /// Renders one user's sessions as the _Sessions partial. On error the client gets a bare
        /// 400 with no message, and the details go only to the log.
        /// </summary>
        public async Task<IActionResult> Sessions(string userId)
        {
            try
            {
                var viewModel = new SessionsViewModel
                {
                    Sessions = await service.GetSessionsAsync(userId),
                };
                return PartialView("_Sessions", viewModel);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Always ends on the Users page. In demo mode it first queues an error message with
        /// AddToastr. Otherwise it attempts the kill, and a failure is logged but not shown.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> KillSession(UserSession session)
        {
            try
            {
                if (webHostEnvironment.IsDemo())
                {
                    this.AddToastr("Zamykanie sesji użytkownika w wersji demo jest niedostępne.", MessageType.Error);
                    return RedirectToAction("Users");
                }

                await service.KillSessionAsync(session);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "");
            }

            return RedirectToAction("Users");
        }

        /// <summary>
        /// Full Users page. UsersListPartial below renders the same GetViewModelAsync result as the
        /// _UsersList partial, so both stay in step when the model changes.
        /// </summary>
        public async Task<IActionResult> Users()
        {
            try
            {
                var viewModel = await service.GetViewModelAsync();
                return View(viewModel);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        public async Task<IActionResult> UsersListPartial()
        {
            try
            {
                var viewModel = await service.GetViewModelAsync();
                return PartialView("_UsersList", viewModel);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Only UserId and TeamId of the posted model are used. There is no demo check here.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> TeamsAddUser(UsersRequestViewModel viewModel)
        {
            try
            {
                await service.AddUserToTeamAsync(viewModel.UserId, viewModel.TeamId);
                return this.ToastrResult("Pomyślnie dodano użytkownika do zespołu.", MessageType.Success);

            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return this.ToastrResult("Nie udało się dodać użytkownika do zespołu.", MessageType.Error);
            }
        }

        /// <summary>
        /// GET entry for a user's permission page. The lookup and null handling live in
        /// GetPermissionUserAsync so that the POST overload can re-render the same page. An
        /// exception sends the admin back to Users.
        /// </summary>
        public async Task<IActionResult> PermissionUser(string id)
        {
            try
            {
                var action = await GetPermissionUserAsync(id);
                return action;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "");
                return RedirectToAction("Users");
            }
        }

        /// <summary>
        /// Shared by both PermissionUser actions. It has no exception handling of its own and
        /// relies on its caller's try/catch. A null details model, for example for an unknown id,
        /// redirects to Users instead of rendering.
        /// </summary>
        private async Task<IActionResult> GetPermissionUserAsync(string id)
        {
            var viewModel = await service.GetUserDetailsAsync(id);
            if (viewModel != null)
            {
                return View(viewModel);
            }

            return RedirectToAction("Users");
        }

        /// <summary>
        /// Demo mode or an SmException re-renders the page with the message queued by AddToastr. A
        /// true save redirects to the GET action, so a browser refresh does not resubmit the form.
        /// A false save, or any other exception, falls through to Users.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> PermissionUser(UserDetailsViewModel bindedModel)
        {
            try
            {
                if (webHostEnvironment.IsDemo())
                {
                    this.AddToastr("Edycja użytkownika w wersji demo jest niedostępna.", MessageType.Error);
                    return await GetPermissionUserAsync(bindedModel.User.Id);
                }

                var result = await service.SaveUserDetailsAsync(bindedModel);
                if (result)
                {
                    return RedirectToAction("PermissionUser", new { id = bindedModel.User.Id });
                }
            }
            catch (SmException ex)
            {
                // The SmException text is shown to the admin as is and, unlike other exceptions,
                // is not logged.
                this.AddToastr(ex.Message, MessageType.Error);
                return await GetPermissionUserAsync(bindedModel.User.Id);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "");
            }

            return RedirectToAction("Users");
        }

        /// <summary>
        /// MVC trims the Async suffix by default, so this action is reached as SendInvite. The
        /// service builds the returned result itself and receives the current Request.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SendInviteAsync(UsersRequestViewModel viewModel)
        {
            try
            {
                if (webHostEnvironment.IsDemo())
                {
                    return this.ToastrResult("Dodawanie użytkowników w wersji demo jest niedostępne.", MessageType.Error);
                }

                return await service.SendInviteAsync(viewModel, Request);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here, not the exception object.
                logger.LogError(ex.Message);
                return this.ToastrResult("Nie udało się wysłać zaproszenia.", MessageType.Error);
            }
        }

        /// <summary>
        /// Follows the same pattern as SendInviteAsync, including passing Request to the service,
        /// and is reached as SendInstallation.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> SendInstallationAsync(UsersRequestViewModel viewModel)
        {
            try
            {
                if (webHostEnvironment.IsDemo())
                {
                    return this.ToastrResult("Opcja jest niedostępna w wersji demo.", MessageType.Error);
                }

                return await service.SendInstallationAsync(viewModel, Request);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return this.ToastrResult("Nie udało się wysłać instalatora.", MessageType.Error);
            }
        }

        /// <summary>
        /// Reached as License because MVC trims the Async suffix; this is why the POST redirects to
        /// "License". With no active license the admin goes to the Identity license page, whose
        /// returnUrl leads back here. LocalRedirect accepts only local URLs.
        /// </summary>
        public async Task<IActionResult> LicenseAsync()
        {
            try
            {
                var license = await service.GetActiveLicense();
                if (license is null)
                {
                    return LocalRedirect("/Identity/Account/License?returnUrl=/Admin/License");
                }

                var license2 = license;
                // The list of all licenses is loaded only when an active one exists.
                var listLicenses = await service.GetAllLicensesAsync();

                return View(new ActivateLicenseViewModel(license2, listLicenses));
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        [HttpPost]
        public async Task<IActionResult> LicenseAsync(ActivateLicenseViewModel model)
        {
            try
            {
                // Joins the parts of model.Pin with no separator and trims the ends. For example,
                // if Pin holds "1","2","3","4" the pin becomes "1234". Spaces inside the pin are
                // kept and count toward its length.
                var pin = string.Join("", model.Pin).Trim();

                // Needs both a valid model and exactly four characters. A pin such as "123" gets
                // the wrong-PIN message without the service being called.
                if (ModelState.IsValid && pin.Length == 4)
                {
                    var result = await service.ActivateLicense(model, pin);
                    if (result.Succeeded)
                    {
                        this.AddToastr("Aktywowano nową licencję", MessageType.Success);
                    }
                    else
                    {
                        this.AddToastr(result.ErrorMessage, MessageType.Error);
                    }
                }
                else
                {
                    this.AddToastr("Błędny PIN.", MessageType.Error);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                this.AddToastr("Wystąpił błąd podczas aktywacji licencji.", MessageType.Error);
            }

            // Every outcome, an exception included, redirects to the GET License action with the
            // queued message.
            return RedirectToAction("License", "Admin");
        }

        /// <summary>
        /// Full Teams page. TeamsListPartial renders the same model as the _TeamsList partial.
        /// </summary>
        public async Task<IActionResult> Teams()
        {
            try
            {
                var viewModel = await service.GetTeamsViewModelAsync();
                return View(viewModel);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        public async Task<IActionResult> TeamsListPartial()
        {
            try
            {
                var viewModel = await service.GetTeamsViewModelAsync();
                return PartialView("_TeamsList", viewModel);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Create and edit share EditOrAddTeamAsync. Zeroing Id here discards any id posted by the
        /// client, while TeamsEdit passes the posted id through unchanged.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> TeamsCreate(Team team)
        {
            try
            {
                team.Id = 0;
                await service.EditOrAddTeamAsync(team);

                return this.ToastrResult("Pomyślnie dodano zespół.", MessageType.Success);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);

                return this.ToastrResult("Nie udało się dodać zespołu.", MessageType.Error);
            }
        }

        [HttpPost]
        public async Task<IActionResult> TeamsEdit(Team team)
        {
            try
            {
                await service.EditOrAddTeamAsync(team);

                return this.ToastrResult("Pomyślnie zmieniono nazwę zespołu.", MessageType.Success);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);

                return this.ToastrResult("Nie udało się zmienić nazwy zespołu.", MessageType.Error);
            }
        }

        /// <summary>
        /// Only Id is read from the posted team.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> TeamsDelete(Team team)
        {
            try
            {
                await service.DeleteTeamAsync(team.Id);

                return this.ToastrResult("Pomyślnie usunięto zespół.", MessageType.Success);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);

                return this.ToastrResult("Nie udało się usunąć zespołu.", MessageType.Error);
            }
        }

        /// <summary>
        /// Saves team membership from model.Teams in a single service call. None of the team
        /// actions check demo mode.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> TeamsUsersSave(TeamsViewModel model)
        {
            try
            {
                await service.SaveTeamsUsersAsync(model.Teams);

                return this.ToastrResult("Pomyślnie zedytowano zespoły.", MessageType.Success);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);

                return this.ToastrResult("Nie udało się zedytować zespołu.", MessageType.Error);
            }
        }
    }

}
