using Microsoft.EntityFrameworkCore;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models.Dto;
using Weldemex.Dashboard.Models.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    /// <summary>
    /// Wraps access for dashboards.
    /// </summary>
    public interface IDashboardRepository
    {
        /// <summary>
        /// Returned as IQueryable so callers can add filters, includes and projections before it
        /// runs. Nothing is read from the database until the query is enumerated or awaited, so
        /// building it has no side effects.
        /// </summary>
        IQueryable<Data.Models.Dashboard> Query { get; }

        /// <summary>
        /// Gets dashboard without report data.
        /// </summary>
        /// <param name="guid">G.uid of dashboard</param>
        Task<Data.Models.Dashboard> GetWithoutDataAsync(string guid);

        /// <summary>
        /// Deletes dashboard with the specified G.UID.
        /// </summary>
        /// <param name="guid">G.UID of dashboard</param>
        /// <returns></returns>
        Task<bool> Delete(string guid);

        /// <summary>
        /// Gets dashboard with the specified G.UId of the <see cref="Data.Models.Dashboard"/>.
        /// </summary>
        /// <param name="guid">G.UID, id of the <see cref="Data.Models.Dashboard"/></param>
        /// <returns>Dashboard with the specified id or null if not find <see cref="Data.Models.Dashboard"/>.</returns>
        Task<Data.Models.Dashboard> GetAsync(string guid);

        /// <summary>
        /// Saves the dashboard and stimul report to database.
        /// Automatically manage state of the <see cref="Data.Models.Dashboard"/>.
        /// </summary>
        /// <param name="dashboard">Persisted or non-persisted <see cref="Data.Models.Dashboard"/>.</param>
        /// <param name="appUser">Who saves the instance of <see cref="Data.Models.Dashboard"/>.</param>
        /// <param name="changeName">New name of the <see cref="Data.Models.Dashboard"/>.</param>
        /// <remarks>
        /// This not end up SaveChanges in <see cref="ApplicationDbContext"/> context.
        /// </remarks>
        void Save(Data.Models.Dashboard dashboard, AppUser appUser, string changeName = null);

        /// <summary>
        /// Gets dashboard with selected ShareDashboards and Data for grid view.
        /// </summary>
        /// <returns>New instance of <see cref="Data.Models.Dashboard"/></returns>
        Task<Data.Models.Dashboard> GetDashboardWithUsersAndTeams(string id);

        /// <summary>
        /// Save users and teams.
        /// </summary>
        /// <param name="dashboardId">Id of the <see cref="Data.Models.Dashboard.GuId"/></param>
        /// <param name="teams">List of <see cref="Team"/> items that have <see cref="ShareDashboard"/></param>
        /// <param name="users">List of <see cref="AppUser"/> items that have <see cref="ShareDashboard"/></param>
        /// <returns></returns>
        Task<bool> SaveUsersAndTeamsAsync(string dashboardId, List<ShareItem> teams, List<ShareItem> users);

        /// <summary>
        /// Change the name of the <see cref="Data.Models.Dashboard"/> with id <paramref name="dashboardId"/>.
        /// </summary>
        /// <param name="dashboardId">Dashboard gUid to save.</param>
        /// <param name="dashboardName">New name of the dashboard.</param>
        /// <returns>true if success.</returns>
        Task<bool> ChangeName(string dashboardId, string dashboardName);

        /// <summary>
        /// Sets <paramref name="set"/> value in to <see cref="Data.Models.DashboardPreference.IsDefault"/> in the <see cref="Data.Models.Dashboard"/> with id = <paramref name="dashboardId"/>.
        /// </summary>
        /// <param name="appUser"><see cref="AppUser"/> user who set the default dashboard</param>
        /// <param name="dashboardId"><see cref="Data.Models.Dashboard"/> gUid</param>
        /// <param name="set">true or false</param>
        Task SetDefaultAsync(AppUser appUser, string dashboardId, bool set);

        /// <summary>
        /// Gets list of SpreadsheetDto.
        /// </summary>
        /// <returns>List of objects</returns>
        Task<List<Spreadsheet>> GetSpreadsheets();

        /// <summary>
        /// Check if exist dashboard based on the provided <i>dashboardId</i>
        /// </summary>
        /// <param name="dashboardId">Dashboard GUId</param>
        /// <returns></returns>
        bool Any(string dashboardId);

        /// <summary>
        /// Gets spreadsheet file.
        /// </summary>
        /// <param name="id">Number of spreadsheet data.</param>
        /// <returns></returns>
        byte[] GetSpreadsheetFile(int id);

        /// <summary>
        /// Async predicate form of Any: it checks fields other than the GUID. It takes an
        /// expression tree rather than a delegate, so the predicate can be handed to a LINQ query
        /// provider. Keep it to members and calls such a provider can translate, not arbitrary
        /// local methods.
        /// </summary>
        Task<bool> AnyAsync(Expression<Func<Data.Models.Dashboard, bool>> value);
    }
}
