/*
 * Serves dashboards: it checks what the current user may see or edit and loads and saves report
 * data. After a successful rename, delete, save or share, it tells every SignalR client that the
 * dashboard list changed. Admins see every dashboard. Other users see a dashboard when any user
 * returned by GetUserWithSubstitutesAsync authored it, or it is shared with that user or one of
 * their teams. Editing needs admin rights or authorship, or else the DA_EDYCJA permission plus an
 * Edit share. The CanEdit helper is used by both the edit and preview paths.
 */
using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data.Models;
using static Weldemex.Dashboard.Data.Models.Permission;
using Weldemex.Dashboard.Identity;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;
using Stimulsoft.Report;
using System.Collections;

namespace Weldemex.Dashboard.Services
{
    public class DashboardService : IDashboardService
    {
        private readonly IDashboardRepository repository;
        private readonly SmUserManager userManager;
        private readonly IUsersRepository usersRepository;
        private readonly Microsoft.AspNetCore.SignalR.IHubContext<MainHub, IMainHubClient> hubcontext;
        private readonly ITeamsRepository teamsRepository;

        public DashboardService(IDashboardRepository repository, SmUserManager userManager, IUsersRepository usersRepository, Microsoft.AspNetCore.SignalR.IHubContext<MainHub, IMainHubClient> hubcontext, ITeamsRepository teamsRepository)
        {
            this.repository = repository;
            this.userManager = userManager;
            this.usersRepository = usersRepository;
            this.hubcontext = hubcontext;
            this.teamsRepository = teamsRepository;
        }
        /// <summary>
        /// Clients are notified only when the repository reports that the rename succeeded.
        /// </summary>
        public async Task<bool> ChangeName(string dashboardId, string dashboardName)
        {
            var c = await repository.ChangeName(dashboardId, dashboardName);
            if (c == true)
            {
                await hubcontext.Clients.All.DashboardListChanged(dashboardId, dashboardName);
            }

            return c;
        }

        public async Task<bool> DeleteAsync(string guid)
        {
            var c = await repository.Delete(guid);
            if (!c) return false;
            // An empty name in the broadcast marks a deletion.
            await hubcontext.Clients.All.DashboardListChanged(guid, "");

            return true;
        }
        public async Task<Avatar?> GetAvatar(string id)
        {
            return await usersRepository.GetAvatarAsync(id);
        }
        public async Task<Data.Models.Dashboard?> GetDashboardAsync(string dashboardId)
        {
            return await repository.GetAsync(dashboardId);
        }
        public async Task<List<Models.Dto.Dashboard>> GetDashboardsAsync()
        {
            var user = await userManager.GetCurrentUserAsync();

            var perms = await usersRepository.GetDashboardPermissionAsync(user);
            // A user with no dashboard permissions gets an empty list without querying dashboards.
            if (perms.Count == 0) return new List<Models.Dto.Dashboard>();
            // Holding AD_ADMIN lifts the author and share filter entirely.
            var result = await GetDictonaryAsync(perms.Contains(SymbolType.AD_ADMIN), user.Id);

            return result;
        }
        public async Task<Result<Data.Models.Dashboard>> GetDashboardToEditAsync(string id)
        {
            var user = await userManager.GetCurrentUserAsync();
            var perms = await usersRepository.GetDashboardPermissionAsync(user);

            // Loads the dashboard without its report data, since only its metadata is needed to
            // decide access.
            var result = await repository.GetWithoutDataAsync(id);
            if (result != null && await CanEdit(perms, user.Id, id))
            {
                return result;
            }
            else if (result == null && perms.Any(x => x == SymbolType.DA_EDYCJA || x == SymbolType.AD_ADMIN))
            {
                return new Data.Models.Dashboard() { DashboardId = id, Name = "Dashboard" };
            }
            return false;

        }
        public async Task<DashboardPreviewViewModel?> GetDashboardToPreviewAsync(string id, List<SymbolType> perms, AppUser user, List<Models.Dto.Dashboard> list)
        {
            // The id must appear in the caller's list of visible dashboards, so preview cannot
            // reach dashboards filtered out by GetDictonaryAsync.
            if (string.IsNullOrWhiteSpace(id) || !list.Any(x => x.DashboardId == id)) return null;

            var dashboard = await repository.GetDashboardWithUsersAndTeams(id);

            if (dashboard == null) return null;
            var model = new DashboardPreviewViewModel
            {
                Dashboard = dashboard,
                Permissions = perms
            };

            model.CanEditDashboard = await CanEdit(perms, user.Id, dashboard.DashboardId);

            // Builds a share grid of all teams and all confirmed, non-deleted users except the
            // author, with every flag off at first.
            var share = new DashboardShareViewModel()
            {
                DashboardId = dashboard.DashboardId,
                Teams = (await teamsRepository.GetTeamsAsync()).Select(x => new ShareItem() { Id = x.Id.ToString(), Edit = false, Preview = false, Name = x.Name }).ToList(),
                Users = (await usersRepository.GetUsersAsync(u => !u.IsDeleted && u.EmailConfirmed, true)).Where(x => x.Id != dashboard.AuthorId).Select(x => new ShareItem() { Id = x.Id, Edit = false, Preview = false, Name = x.DisplayName }).ToList(),
            };
            model.Share = share;

            // Applies stored shares to the grid: a stored share always implies Preview, and Edit
            // is copied. Shares whose team or user is not in the grid are skipped.
            foreach (var item in dashboard.Teams)
            {
                var t = model.Share.Teams.FirstOrDefault(x => x.Id == item.TeamId.ToString());
                if (t != null)
                {
                    t.Edit = item.Edit;
                    t.Preview = true;
                }
            }
            foreach (var item in dashboard.Users)
            {
                var t = model.Share.Users.FirstOrDefault(x => x.Id == item.UserId.ToString());
                if (t != null)
                {
                    t.Edit = item.Edit;
                    t.Preview = true;
                }
            }

            return model;
        }



        public async Task<List<Models.Dto.Dashboard>> GetDictonaryAsync(bool isAdmin, string userId)
        {

            // Starts from the unfiltered query, which admins keep as is.
            var data = repository.Query;

            if (!isAdmin)
            {
                // Collects distinct user ids and team ids across the user and substitute records,
                // so sharing with any of them grants visibility.
                var substitutes = await usersRepository.GetUserWithSubstitutesAsync(userId);
                var users = substitutes.Select(x => x.Id).Distinct().ToList();
                var teams = substitutes.SelectMany(x => x.Teams.Select(b => b.Id)).Distinct().ToList();
                data = repository.Query
                    .Where(d => users.Contains(d.AuthorId) ||
                    d.Users.Any(x => users.Contains(x.UserId)) ||
                    d.Teams.Any(x => teams.Contains(x.TeamId)));
            }


            // Projects to id and name only and sorts by name, so report data is never loaded for
            // the list.
            var result = await data.Select(x => new Models.Dto.Dashboard()
            {
                DashboardId = x.DashboardId,
                Name = x.Name
            }).OrderBy(x => x.Name).ToListAsync();

            return result;

        }
        public Task<List<Models.Dto.Spreadsheet>> GetSpreadsheets()
        {
            return repository.GetSpreadsheets();
        }
        public async Task<StiReport> GetStiReportAsync(string dashboardId)
        {
            // Starts from an empty dashboard. When the id is stored, the saved layout is loaded
            // over it and its name and guid are taken from the record. Otherwise it gets default
            // name and culture.
            var report = StiReport.CreateNewDashboard();
            var dash = await repository.GetAsync(dashboardId);
            if (dash != null)
            {
                report.Load(dash.Data);
                report.ReportName = dash.Name;
                report.ReportGuid = dash.DashboardId;
                report.ReportFile = dash.Name;
            }
            else
            {
                report.ReportName = "Dashboard";
                report.Culture = "pl-PL";
            }

            var user = await userManager.GetCurrentUserAsync();
            // User variables are added after loading so they override any values saved in the
            // report.
            AddUserVariables(report, user);
            report.CacheAllData = true;
            return report;
        }

        public async Task SaveDashboardAsync(StiReport report, string? dashboardId, Hashtable parameters)
        {
            var user = await userManager.GetCurrentUserAsync();
            report.ReportChanged = DateTime.Now;
            // name stays null for a new dashboard. For an existing id it holds the report name as
            // it was before the reportFile parameter is applied, and it is passed to
            // repository.Save alongside the record.
            string name = null;
            if (string.IsNullOrEmpty(dashboardId))
            {
                // A new guid is written to both the report and dashboardId, so the stored record
                // and the broadcast use the same id.
                dashboardId = report.ReportGuid = Guid.NewGuid().ToString();
                report.ReportCreated = report.ReportChanged;
                report.ReportAuthor = user.DisplayName;
            }
            else
            {
                name = report.ReportName;
            }
            // Also covers a supplied id that is not yet stored, which is then treated as a
            // creation and gets created date and author.
            if (!repository.Any(dashboardId))
            {
                report.ReportCreated = report.ReportChanged;
                report.ReportAuthor = user.DisplayName;
            }



            using (var stream = new MemoryStream())
            {
                // The report is serialized before the reportFile parameter renames it. The stored
                // Data therefore keeps the earlier ReportName, while the record Name and the
                // broadcast use the new one.
                report.Save(stream);
                if (parameters.ContainsKey("reportFile"))
                {
                    report.ReportName = parameters["reportFile"].ToString();
                }
                var data = stream.ToArray();
                repository.Save(new Data.Models.Dashboard() { Name = report.ReportName, DashboardId = dashboardId, Data = data }, user, name);
                await hubcontext.Clients.All.DashboardListChanged(dashboardId, report.ReportName);
            }

        }

        public async Task SetDefault(string dashboardId, bool set)
        {
            var user = await userManager.GetCurrentUserAsync();
            await repository.SetDefaultAsync(user, dashboardId, set);
        }

        public async Task<bool> ShareAsync(DashboardPreviewViewModel viewModel)
        {
            // Only entries with Preview or Edit set are sent on, so an unchecked row removes
            // nothing by itself unless the repository replaces the full set. A null list is passed
            // through as null.
            var teams = viewModel.Share.Teams?.Where(x => x.Preview || x.Edit).ToList();
            var users = viewModel.Share.Users?.Where(x => x.Preview || x.Edit).ToList();
            var update = await repository.SaveUsersAndTeamsAsync(viewModel.Share.DashboardId!, teams!, users!);
            if (update)
            {
                // As with deletion, an empty name is broadcast so clients reload the list.
                await hubcontext.Clients.All.DashboardListChanged(viewModel.Share.DashboardId!, "");
                return true;
            }
            return false;
        }

        private void AddUserVariables(Stimulsoft.Report.StiReport report, AppUser appUser)
        {
            AddVariable(report, "User", "UserName", "Nazwa zalogowanego użytkownika", appUser.DisplayName);
            AddVariable(report, "User", "UserEmail", "Email zalogowanego użytkownika", appUser.Email);
        }
        /// <summary>
        /// Updates the variable in place when the report already defines it, so loading the same
        /// saved report twice does not add duplicates. New variables are strings with the given
        /// value.
        /// </summary>
        private void AddVariable(Stimulsoft.Report.StiReport report, string category, string name, string description, string value)
        {
            if (!report.Dictionary.Variables.Contains(name))
            {
                report.Dictionary.Variables.Add(new Stimulsoft.Report.Dictionary.StiVariable(category, name, name, description, typeof(string), value, true));
            }
            else
            {
                report.Dictionary.Variables[name].Value = value;
            }
        }

        private async Task<bool> CanEdit(List<SymbolType> perms, string userId, string dashboardId)
        {
            // Admins and the dashboard's own author may always edit, whatever other permissions
            // they hold.
            if (perms.Contains(SymbolType.AD_ADMIN) ||
                await repository.AnyAsync(d => d.DashboardId == dashboardId && d.AuthorId == userId))
            {
                return true;
            }
            // Any other route to editing requires DA_EDYCJA.
            if (!perms.Contains(SymbolType.DA_EDYCJA)) return false;

            var substitutes = await usersRepository.GetUserWithSubstitutesAsync(userId);
            var users = substitutes.Select(x => x.Id).Distinct().ToList();
            var teams = substitutes.SelectMany(x => x.Teams.Select(b => b.Id)).Distinct().ToList();

            // Grants edit when any user from the substitutes list authored the dashboard, or holds
            // an Edit share, or belongs to a team with an Edit share. For example, if the
            // dashboard has an Edit share for team 5 and one of those users is in team 5, this
            // returns true. A Preview-only share does not count.
            var result = await repository.AnyAsync(d => d.DashboardId == dashboardId &&
                            (users.Contains(d.AuthorId) || (
                                d.Users.Where(x => x.Edit).Any(x => users.Contains(x.UserId)) ||
                                d.Teams.Where(x => x.Edit).Any(x => teams.Contains(x.TeamId)))));
            return result;
        }
    }
}
