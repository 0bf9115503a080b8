using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.ViewModel;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services
{
    /// <summary>
    /// Perform operations for Admin users like CRUID or special actions with entities.
    /// </summary>
    public interface IAdminService
    {
        /// <summary>
        /// Deletes user from the application.
        /// </summary>
        /// <param name="user"></param>
        Task<IdentityResult> DeleteUserAsync(AppUser user);

        /// <summary>
        /// Gets list of sessions of the user.
        /// </summary>
        /// <param name="userId"><see cref="AppUser"/> id</param>
        /// <returns></returns>
        Task<List<UserSession>> GetSessionsAsync(string userId);

        /// <summary>
        /// Kills session of the user with <i>sessionId</i>.
        /// </summary>
        /// <param name="session"></param>
        Task KillSessionAsync(UserSession session);

        /// <summary>
        /// Gets <see cref="UsersViewModel"/> model.
        /// </summary>
        /// <returns></returns>
        Task<UsersViewModel> GetViewModelAsync();

        /// <summary>
        /// Adds <see cref="AppUser"/> to a <see cref="Team"/>
        /// </summary>
        Task AddUserToTeamAsync(string userId, int teamId);

        /// <summary>
        /// Save user details.
        /// </summary>
        /// <param name="bindedModel">Data to save.</param>
        /// <returns></returns>
        Task<bool> SaveUserDetailsAsync(UserDetailsViewModel bindedModel);

        /// <summary>
        /// Gets <see cref="UserDetailsViewModel"/> by <i>id</i>.
        /// </summary>
        /// <param name="id">User id</param>
        /// <returns></returns>
        Task<UserDetailsViewModel> GetUserDetailsAsync(string id);

        /// <summary>
        /// Sends invite via email based on the gaven user.
        /// </summary>
        /// <param name="viewModel">User to send invitation.</param>
        /// <returns></returns>
        Task<JsonResult> SendInviteAsync(UsersRequestViewModel viewModel, HttpRequest request);

        /// <summary>
        /// Send info about installation.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        Task<IActionResult> SendInstallationAsync(UsersRequestViewModel viewModel, HttpRequest request);

        /// <summary>
        /// Gets list of licenses.
        /// </summary>
        /// <returns>List of <see cref="License"/> entities, order by token expired date.</returns>
        Task<List<Data.Models.License>> GetAllLicensesAsync();

        /// <summary>
        /// Add nip and token to the licence.
        /// </summary>
        /// <param name="model">Viewmodel.</param>
        /// <param name="pin">Pin sended in email.</param>
        Task<Result> ActivateLicense(ActivateLicenseViewModel model, string pin);

        /// <summary>
        /// Gets <see cref="TeamsViewModel"/>.
        /// </summary>
        Task<TeamsViewModel> GetTeamsViewModelAsync();

        /// <summary>
        /// Edits or add nwe instance of the team.
        /// </summary>
        /// <param name="team">The <see cref="Team"/> to edit or add.</param>
        Task EditOrAddTeamAsync(Data.Models.Team team);

        /// <summary>
        /// Deletes team and remove it from encompassing users.
        /// </summary>
        /// <param name="id">Id of the <see cref="Team"/> to delete.</param>
        Task DeleteTeamAsync(int id);

        /// <summary>
        /// Saves selected users to teams.
        /// </summary>
        /// <param name="teams">List of <see cref="Team"/></param>
        /// <returns></returns>
        Task SaveTeamsUsersAsync(List<Data.Models.Team> teams);

        /// <summary>
        /// Gets active license.
        /// </summary>
        Task<Data.Models.License> GetActiveLicense();
    }

}
