/*
 * Returns the spreadsheet list from IDashboardService as JSON, for users who meet the
 * RequireDashboardAdmin policy. When the service throws, the error is logged and the caller gets a
 * bare 500.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Services;

namespace Weldemex.Dashboard.Controllers
{
    [Authorize(Policy = "RequireDashboardAdmin")]
    public class DataSourceController : Controller
    {
        private readonly IDashboardService service;
        private readonly ILogger<DataSourceController> logger;

        public DataSourceController(IDashboardService service, ILogger<DataSourceController> logger)
        {
            this.service = service;
            this.logger = logger;
        }

        /// <summary>
        /// Reached as GetSpreadsheets, since MVC trims the Async suffix from action names.
        /// </summary>
        public async Task<IActionResult> GetSpreadsheetsAsync()
        {
            try
            {
                var spreadsheets = await service.GetSpreadsheets();
                return Json(spreadsheets);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return StatusCode(500);
            }
        }
    }
}
