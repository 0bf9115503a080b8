using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.Dto;
using Weldemex.Dashboard.Models.ViewModel;
using StiReport = Stimulsoft.Report.StiReport;

namespace Weldemex.Dashboard.Services
{
    /// <summary>
    /// Dashboard operations built around Stimulsoft StiReport. Dashboards are addressed by their
    /// GUID passed as a string.
    /// </summary>
    public interface IDashboardService
    {
        /// <summary>
        /// Gets dashboard based on dashboardId to edit in the designer.
        /// </summary>
        /// <param name="id">Dashboard Guid</param>
        /// <returns>Instance of the dashboard</returns>
        Task<Result<Data.Models.Dashboard>> GetDashboardToEditAsync(string id);

        /// <summary>
        /// Gets dashboard based on dashboardId of the <see cref="Data.Models.Dashboard"/>.
        /// </summary>
        /// <param name="dashboardId">Dashboard Guid</param>
        /// <returns>Instance of the <see cref="Data.Models.Dashboard"/></returns>
        Task<Data.Models.Dashboard> GetDashboardAsync(string dashboardId);

        /// <summary>
        /// Gets <see cref="StiReport"/> based on provided dashboardId 
        /// </summary>
        /// <param name="dashboardId">Dashboard Guid</param>
        /// <returns>Instance of the StiReport</returns>
        Task<StiReport> GetStiReportAsync(string dashboardId);

        /// <summary>
        /// Deletes dashboard permanently with the specified G.UID.
        /// </summary>
        /// <param name="guid">Guid of the dashboard</param>
        /// <returns></returns>
        Task<bool> DeleteAsync(string guid);


        /// <summary>
        /// Updates dashboard entity and stimul report.
        /// Based on <paramref name="dashboardId"/> updates dashboard details and <paramref name="report"/>
        /// </summary>
        /// <param name="report">Report designed by the user</param>
        /// <param name="dashboardId">Dashboard Guid</param>
        /// <param name="parameters">Stimul report request parameters</param>
        Task SaveDashboardAsync(StiReport report, string dashboardId, System.Collections.Hashtable parameters);

        /// <summary>
        /// Sets default dashboard to specified user.
        /// </summary>
        /// <param name="dashboardId">Dashboard Guid</param>
        /// <param name="set"></param>
        Task SetDefault(string dashboardId, bool set);

        /// <summary>
        /// Gets avatar of the provided id.
        /// </summary>
        Task<Avatar> GetAvatar(string id);
        /// <summary>
        /// Gets list of spreadsheets.
        /// </summary>
        /// <returns></returns>
        Task<List<Spreadsheet>> GetSpreadsheets();

        /// <summary>
        /// Change the name of the dashboard.
        /// </summary>
        /// <param name="dashboardId">GUID of the dashboard</param>
        /// <param name="dashboardName">new name of the dashboard</param>
        /// <returns></returns>
        Task<bool> ChangeName(string dashboardId, string dashboardName);

        /// <summary>
        /// Share dashboards with users and teams.
        /// </summary>
        /// <param name="viewModel">View model of <see cref="DashboardPreviewViewModel"/></param>
        Task<bool> ShareAsync(DashboardPreviewViewModel viewModel);

        /// <summary>
        /// The caller supplies the user, its permission symbols and the already loaded dashboard
        /// list. The list holds Models.Dto dashboards, not Data.Models entities, although both
        /// types are named Dashboard.
        /// </summary>
        Task<DashboardPreviewViewModel> GetDashboardToPreviewAsync(string id, List<Data.Models.Permission.SymbolType> perms, AppUser user, List<Dashboard.Models.Dto.Dashboard> list);

        /// <summary>
        /// Returns Models.Dto dashboards, the same list type GetDashboardToPreviewAsync accepts.
        /// </summary>
        Task<List<Dashboard.Models.Dto.Dashboard>> GetDictonaryAsync(bool v, string id);

        /// <summary>
        /// Takes no user or id argument; the result is Dto dashboards, not the Data.Models entity.
        /// </summary>
        Task<List<Dashboard.Models.Dto.Dashboard>> GetDashboardsAsync();
    }
}
