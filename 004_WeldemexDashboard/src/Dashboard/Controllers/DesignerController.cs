/*
 * Hosts the Stimulsoft dashboard designer for users who meet the RequireDashboardAdmin policy.
 * IndexAsync opens the designer page for a dashboard id. GetReport, SaveReportAsync,
 * SaveReportAsAsync and DesignerEvent are endpoints for the designer component: they load the
 * report, persist it through IDashboardService, and answer its own events. Failures are logged;
 * page actions fall back to redirects, and designer endpoints answer with 400.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Services;
using Stimulsoft.Report.Mvc;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Controllers
{
    [Authorize(Policy = "RequireDashboardAdmin")]
    public class DesignerController : Controller
    {
        private readonly IDashboardService service;
        private readonly ILogger<DesignerController> logger;

        public DesignerController(IDashboardService service, ILogger<DesignerController> logger)
        {
            this.service = service;
            this.logger = logger;
        }

        /// <summary>
        /// Reached as Index. A blank id redirects back here with a freshly generated GUID, so
        /// opening the designer without an id always starts on a new id. If the service reports
        /// failure or throws, the user goes to Home Index carrying the same id.
        /// </summary>
        public async Task<IActionResult> IndexAsync(string id)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(id))
                {
                    return RedirectToAction("Index", new { id = Guid.NewGuid().ToString() });
                }

                var result = await service.GetDashboardToEditAsync(id);
                if (result.Succeeded)
                {
                    return View(new DashboadDesignerViewModel()
                    {
                        Id = id,
                        Name = result.Value.Name,
                    });
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return RedirectToAction("Index", "Home", new { id });
        }

        /// <summary>
        /// Loads the stored report for dashboardId and hands it to the designer in the response
        /// format it reads.
        /// </summary>
        public async Task<IActionResult> GetReport(string dashboardId)
        {
            try
            {
                var report = await service.GetStiReportAsync(dashboardId);
                return StiNetCoreDesigner.GetReportResult(this, report);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Reads the edited report from the designer's request and saves it under dashboardId
        /// together with all request parameters. It then answers in the save format the designer
        /// expects.
        /// </summary>
        public async Task<IActionResult> SaveReportAsync(string dashboardId)
        {
            try
            {
                var report = StiNetCoreDesigner.GetReportObject(this);
                await service.SaveDashboardAsync(report, dashboardId, StiNetCoreDesigner.GetRequestParams(this).All);

                return StiNetCoreDesigner.SaveReportResult(this);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Save As passes a null dashboardId to the service, then redirects to the designer for the
        /// report's ReportGuid.
        /// </summary>
        public async Task<IActionResult> SaveReportAsAsync()
        {
            try
            {
                var report = StiNetCoreDesigner.GetReportObject(this);

                await service.SaveDashboardAsync(report, null, StiNetCoreDesigner.GetRequestParams(this).All);

                return RedirectToAction("Index", "Designer", new { id = report.ReportGuid });
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Answers the designer component's internal requests and has no error handling of its own.
        /// </summary>
        public IActionResult DesignerEvent()
        {
            return StiNetCoreDesigner.DesignerEventResult(this);
        }

        /// <summary>
        /// On success it redirects to Index without an id, which generates a new GUID and opens an
        /// empty design. On failure or an exception it reopens the designer on the same guid.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> DeleteAsync(string guid)
        {
            try
            {
                var result = await service.DeleteAsync(guid);
                if (result)
                {
                    return RedirectToAction("Index");
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return RedirectToAction("Index", new { id = guid });
        }
    }
}
