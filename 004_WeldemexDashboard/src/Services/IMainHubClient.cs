using System.Threading.Tasks;

namespace Weldemex.Dashboard.Services
{
    /// <summary>
    /// Responsible for handle server requests of <see cref="Data.Models.AppUser"/>.
    /// </summary>
    public interface IMainHubClient
    {
        /// <summary>
        /// Invokes when <see cref="Data.Models.AppUser"/> change the list of dashboards.
        /// </summary>
        /// <param name="name">Dashboard name changed.</param>
        /// <param name="message">Message to display.</param>
        Task DashboardListChanged(string name, string message);

        /// <summary>
        /// Invokes when the admin killed the session to user.
        /// </summary>
        /// <param name="message">Message to display to the user.</param>
        Task SessionKill(string message);
    }
}
