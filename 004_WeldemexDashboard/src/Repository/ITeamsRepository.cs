using Weldemex.Dashboard.Data.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    /// <summary>
    /// Storage for teams and their members. Team ids are ints and user ids are strings, so
    /// AddUserToTeamAsync arguments cannot be swapped silently.
    /// </summary>
    public interface ITeamsRepository
    {
        /// <summary>
        /// Returns collection of <see cref="Team"/>s.
        /// </summary>
        Task<List<Team>> GetTeamsAsync();

        /// <summary>
        /// Gets list of teams with user details.
        /// </summary>
        Task<List<Team>> GetTeamsWithUsers();

        /// <summary>
        /// Edit or add new team.
        /// </summary>
        /// <param name="team"></param>
        Task EditOrAddTeamAsync(Team team);

        /// <summary>
        /// Deletes team and corespondent user teams.
        /// </summary>
        Task DeleteTeamAsync(int id);

        /// <summary>
        /// Add user to a team.
        /// </summary>
        Task AddUserToTeamAsync(string userId, int teamId);

        /// <summary>
        /// Saves users to teams.
        /// </summary>
        Task SaveTeamsUsersAsync(List<Team> teams);
    }
}
