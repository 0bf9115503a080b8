/*
 * Reads and changes teams and their user memberships through the EF Core context. Each change
 * method commits its own work with SaveChangesAsync. EditOrAddTeamAsync updates only the name of
 * an existing team, cutting it to 1000 characters, and otherwise adds the team as given.
 * SaveTeamsUsersAsync replaces the member list of each team in the request with the matching
 * stored users. Team or user ids that are not found are skipped.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Repository
{
    public class TeamsRepository : ITeamsRepository
    {
        private readonly ApplicationDbContext context;

        public TeamsRepository(ApplicationDbContext dashboardContext)
        {
            context = dashboardContext;
        }

        public Task<List<Team>> GetTeamsWithUsers()
        {
            return context.Teams.Include(c => c.Users).ToListAsync();
        }

        public async Task EditOrAddTeamAsync(Team team)
        {
            // FindAsync looks up the primary key and checks tracked entities first. A null result
            // means the incoming team is added whole.
            Team? editTeam = await context.Teams.FindAsync(team.Id);

            if (editTeam != null)
            {
                //remove long teams name db error
                if (team.Name.Length > 1000)
                {
                    // Example: a 1200-character name keeps its first 1000 characters. The cut is
                    // made only on edit, not when a team is added.
                    team.Name = team.Name.Substring(0, 1000);
                }

                // Only the name is copied, so any other values on the incoming team are ignored
                // when editing.
                editTeam.Name = team.Name;
            }
            else
            {
                context.Teams.Add(team);
            }

            await context.SaveChangesAsync();
        }

        public async Task DeleteTeamAsync(int id)
        {
            Team? team = await context.Teams.FindAsync(id);

            if (team != null)
            {
                context.Teams.Remove(team);
                await context.SaveChangesAsync();
            }
        }

        public async Task SaveTeamsUsersAsync(List<Team>? teams)
        {
            if (teams == null)
            {
                return;
            }

            // Loads all teams with their members and all users once, then matches ids in memory,
            // so no extra query runs for each item in the request.
            List<Team>? contextTeams = await context.Teams.Include(c => c.Users).ToListAsync();
            List<AppUser>? contextUsers = await context.Users.ToListAsync();

            foreach (Team requestTeams in teams)
            {
                Team? team = contextTeams.FirstOrDefault(team => team.Id == requestTeams.Id);

                if (team != null)
                {
                    // Clearing first makes the request the full membership. A team sent with null
                    // or empty Users ends up with no members. Teams left out of the request keep
                    // their members.
                    team.Users.Clear();

                    if (requestTeams.Users != null)
                    {
                        foreach (AppUser requestTeamUser in requestTeams.Users)
                        {
                            // Users come from the loaded, tracked set rather than from the request
                            // objects. Ids with no stored user are silently dropped.
                            AppUser? user = contextUsers.FirstOrDefault(user => user.Id == requestTeamUser.Id);

                            if (user != null)
                            {
                                team.Users.Add(user);
                            }
                        }
                    }
                }
            }

            await context.SaveChangesAsync();
        }

        public async Task AddUserToTeamAsync(string userId, int teamId)
        {
            AppUser? user = await context.Users.FirstOrDefaultAsync(u => u.Id == userId);
            Team? team = await context.Teams.Include(c => c.Users).FirstOrDefaultAsync(c => c.Id == teamId);

            // If either id is missing, the call does nothing and saves nothing.
            if (user == null || team == null)
            {
                return;
            }

            team.Users.Add(user);
            await context.SaveChangesAsync();
        }

        public Task<List<Team>> GetTeamsAsync()
        {
            return context.Teams.ToListAsync();
        }
    }
}
