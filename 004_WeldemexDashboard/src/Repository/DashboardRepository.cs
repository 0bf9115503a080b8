/*
 * Reads and writes dashboards, their sharing with teams and users, users' default dashboard and
 * stored spreadsheet files through a shared ApplicationDbContext. Every lookup matches on the
 * string DashboardId. Methods that change data finish with their own SaveChanges or
 * SaveChangesAsync call, so each one persists its changes on its own. Methods that share a context
 * instance also share its change tracker, so entities loaded by one call stay tracked for the
 * next.
 */
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.ViewModel;

namespace Weldemex.Dashboard.Repository
{
    public class DashboardRepository : IDashboardRepository
    {
        /// <summary>
        /// Exposes the dashboard set unfiltered so callers can compose their own LINQ queries,
        /// which run against the database when enumerated.
        /// </summary>
        public IQueryable<Data.Models.Dashboard> Query => context.Dashboards;

        private readonly ApplicationDbContext context;

        public DashboardRepository(ApplicationDbContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Loads the full dashboard, including Data, or returns null when no DashboardId matches.
        /// </summary>
        public Task<Data.Models.Dashboard> GetAsync(string guid)
        {
            return context
                .Dashboards
                .FirstOrDefaultAsync(x => x.DashboardId == guid);
        }

        /// <summary>
        /// Projects into a new Dashboard carrying only DashboardId and Name, so the Data column is
        /// never read and every other property keeps its default value; the filter runs after the
        /// projection and still translates to SQL.
        /// </summary>
        public Task<Data.Models.Dashboard> GetWithoutDataAsync(string guid)
        {
            return context
                .Dashboards
                .Select(x => new Data.Models.Dashboard
                {
                    DashboardId = x.DashboardId,
                    Name = x.Name
                })
                .FirstOrDefaultAsync(x => x.DashboardId == guid);
        }

        /// <summary>
        /// Updates the stored row when the id already exists, otherwise inserts the given object as
        /// a new row stamped with the user and the current local time for both creation and
        /// modification.
        /// </summary>
        public void Save(Data.Models.Dashboard dashboard, AppUser appUser, string changeName = null)
        {
            var curent = context.Dashboards.FirstOrDefault(x => x.DashboardId == dashboard.DashboardId);
            if (curent != null)
            {
                curent.Data = dashboard.Data;
                // changeName wins only when the incoming name equals the stored one. For example,
                // stored "A", incoming "A" and changeName "B" gives "B", while incoming "C" gives
                // "C" whatever changeName is.
                if (!string.IsNullOrEmpty(changeName) && curent.Name == dashboard.Name)
                {
                    curent.Name = changeName;
                }
                else
                {
                    curent.Name = dashboard.Name;
                }
                curent.ModificationAuthor = appUser;
                curent.ModificationDate = DateTime.Now;
            }
            else
            {
                dashboard.ModificationAuthor = dashboard.Author = appUser;
                dashboard.ModificationDate = dashboard.CreateDate = DateTime.Now;
                context.Add(dashboard);
            }
            context.SaveChanges();
        }

        /// <summary>
        /// Returns false without touching the database when no dashboard matches, and true after
        /// the row is removed and saved.
        /// </summary>
        public async Task<bool> Delete(string guid)
        {
            var dashboard = await context.Dashboards.FirstOrDefaultAsync(x => x.DashboardId == guid);
            if (dashboard == null)
            {
                return false;
            }
            context.Dashboards.Remove(dashboard);
            await context.SaveChangesAsync();
            return true;
        }

        /// <summary>
        /// Eagerly loads both author navigations and the Teams and Users share collections in one
        /// query for callers that display sharing details.
        /// </summary>
        public Task<Data.Models.Dashboard> GetDashboardWithUsersAndTeams(string id)
        {
            return context.Dashboards
                .Include(x => x.Author)
                .Include(x => x.ModificationAuthor)
                .Include(x => x.Teams)
                .Include(x => x.Users)
                .FirstOrDefaultAsync(x => x.DashboardId == id);
        }

        /// <summary>
        /// Replaces the dashboard's share lists so they match the given teams and users: entries
        /// absent from the input are removed, existing ones get the new Edit flag and new ones are
        /// added. Returns false when the dashboard does not exist.
        /// </summary>
        public async Task<bool> SaveUsersAndTeamsAsync(string dashboardId, List<ShareItem> teams, List<ShareItem> users)
        {
            // The Includes load the current share rows; without them the collections would be
            // empty and the removal and match steps would see nothing.
            var dashboard = context.Dashboards
                .Include(x => x.Teams)
                .Include(x => x.Users)
                .FirstOrDefault(x => x.DashboardId == dashboardId);

            if (dashboard != null)
            {
                // ToList copies the matches first so removing from dashboard.Teams does not change
                // the collection while it is being enumerated. Team ids arrive as strings and are
                // parsed with int.Parse, which throws on text that is not a whole number.
                foreach (var item in dashboard.Teams.Where(x => !teams.Any(t => int.Parse(t.Id) == x.TeamId)).ToList())
                {
                    dashboard.Teams.Remove(item);
                }

                if (teams != null)
                {
                    foreach (var item in teams.ToList())
                    {
                        var team = dashboard.Teams.FirstOrDefault(x => x.TeamId == int.Parse(item.Id));
                        if (team != null)
                        {
                            team.Edit = item.Edit;
                            continue;
                        }
                        dashboard.Teams.Add(new DashboardTeam
                        {
                            TeamId = int.Parse(item.Id),
                            Edit = item.Edit
                        });
                    }
                }

                // User ids are compared as strings, with no parsing.
                foreach (var item in dashboard.Users.Where(x => !users.Any(t => t.Id == x.UserId)).ToList())
                {
                    dashboard.Users.Remove(item);
                }

                if (users != null)
                {
                    foreach (var item in users.ToList())
                    {
                        var user = dashboard.Users.FirstOrDefault(x => x.UserId == item.Id);
                        if (user != null)
                        {
                            user.Edit = item.Edit;
                            continue;
                        }
                        dashboard.Users.Add(new DashboardUser
                        {
                            UserId = item.Id,
                            Edit = item.Edit
                        });
                    }
                }

                await context.SaveChangesAsync();
                return true;
            }
            return false;
        }

        public async Task<bool> ChangeName(string dashboardId, string dashboardName)
        {
            var dashboard = await context.Dashboards
                .FirstOrDefaultAsync(x => x.DashboardId == dashboardId);

            if (dashboard != null && !string.IsNullOrEmpty(dashboardName) && dashboard.Name != dashboardName)
            {
                dashboard.Name = dashboardName;
                await context.SaveChangesAsync();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Sets or clears the user's DefaultDashboard after checking the dashboard exists. Clearing
        /// only happens when that dashboard is the current default, so clearing another id leaves
        /// the setting unchanged.
        /// </summary>
        public async Task SetDefaultAsync(AppUser appUser, string dashboardId, bool set)
        {
            if (appUser == null)
            {
                // The parameter name is passed as the exception message here.
                throw new ArgumentException(nameof(appUser));
            }

            var dashboardExist = await context.Dashboards
                .AnyAsync(x => x.DashboardId == dashboardId);

            if (!dashboardExist)
            {
                throw new Exception("Dashboard not found.");
            }

            if (set)
            {
                // Entry(appUser).Entity is the same object as appUser, so this assigns the
                // property on the instance the caller passed in.
                context.Entry(appUser).Entity.DefaultDashboard = dashboardId;
            }
            else if (appUser.DefaultDashboard == dashboardId)
            {
                context.Entry(appUser).Entity.DefaultDashboard = null;
            }

            await context.SaveChangesAsync();
        }

        public bool Any(string dashboardId)
        {
            return context.Dashboards.Any(x => x.DashboardId == dashboardId);
        }

        #region Spreadsheets
        /// <summary>
        /// Returns the stored bytes, or null when no spreadsheet has this id.
        /// </summary>
        public byte[] GetSpreadsheetFile(int id)
        {
            return context.SpreadsheetFiles.FirstOrDefault(x => x.SpreadsheetId == id)?.Data;
        }

        /// <summary>
        /// Projects only id and name so the file contents are not loaded when listing.
        /// </summary>
        public Task<List<Models.Dto.Spreadsheet>> GetSpreadsheets()
        {
            return context.SpreadsheetFiles
                .Select(x => new Models.Dto.Spreadsheet
                {
                    Id = x.SpreadsheetId,
                    Name = x.Name
                })
                .ToListAsync();
        }
        #endregion

        /// <summary>
        /// Lets callers test any condition on dashboards, evaluated by the database.
        /// </summary>
        public Task<bool> AnyAsync(Expression<Func<Data.Models.Dashboard, bool>> value)
        {
            return context.Dashboards.AnyAsync(value);
        }
    }
}
