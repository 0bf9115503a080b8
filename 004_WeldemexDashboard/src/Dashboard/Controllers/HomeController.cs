/*
 * MVC controller, for signed-in users only, behind the dashboard pages. It chooses which dashboard
 * to preview, serves report files and exports, saves the startup dashboard, and renames, shares
 * and deletes dashboards. All report loading goes through GetReportInternalAsync, which the
 * viewer, the exports and the supervisor-only download share. The actions that change data answer
 * with toast messages, either returned directly or added before a redirect to Index. ErrorAsync
 * can be reached without signing in and turns status codes and handled exceptions into readable
 * error pages.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Data;
using static Weldemex.Dashboard.Data.Models.Permission;
using Weldemex.Dashboard.Identity;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services;
using Stimulsoft.Report;
using Stimulsoft.Report.Mvc;
namespace Weldemex.Dashboard.Controllers
{
    [Authorize]
    public class HomeController : Controller
    {
        private readonly IDashboardService service;
        private readonly SmUserManager userManager;
        private readonly IDashboardRepository repository;
        private readonly IUsersRepository usersRepository;
        private readonly ILogger<HomeController> logger;

        public HomeController(IDashboardService service, SmUserManager userManager, IDashboardRepository repository, 
            IUsersRepository usersRepository, ILogger<HomeController> logger)
        {
            this.service = service;
            this.userManager = userManager;
            this.repository = repository;
            this.usersRepository = usersRepository;
            this.logger = logger;
        }

        /// <summary>
        /// A user with no dashboard permissions is sent to account settings. When the service
        /// returns no preview for id, the user's default dashboard is used if it is in their list,
        /// otherwise the alphabetically first one. For example, with "Kadry" and "Sprzedaż" and no
        /// usable default, the redirect goes to the "Kadry" id.
        /// </summary>
        public async Task<IActionResult> Index(string id)
        {
            try
            {
                ViewBag.Preview = true;
                var user = await userManager.GetCurrentUserAsync();
                var perms = await usersRepository.GetDashboardPermissionAsync(user);
                if (perms.Count == 0) return LocalRedirect("~/Identity/Account/Settings");

                // The AD_ADMIN permission is passed as a flag together with the user id. The list
                // that comes back drives both the fallback redirects and the empty-page check
                // below.
                var dict = await service.GetDictonaryAsync(perms.Contains(SymbolType.AD_ADMIN), user.Id);
                var viewModel = await service.GetDashboardToPreviewAsync(id, perms, user, dict);

                if (viewModel is null)
                {
                    if (!dict.Any()) return View(); // brak dashboardów: pusta strona zamiast przekierowania w kółko
                    //w pierwszym rzędzie domyślny, a jak nie ma, to wczytaj alfabetycznie
                    if (user.DefaultDashboard is not null && dict.Any(x => x.DashboardId == user.DefaultDashboard))
                        return RedirectToAction("Index", new { id = user.DefaultDashboard});
                    else
                        return RedirectToAction("Index", new { id = dict.OrderBy(x => x.Name).FirstOrDefault()?.DashboardId });
                }
                else
                {
                    ViewBag.key = viewModel.Dashboard.DashboardId;
                    return View(viewModel);
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                // Any failure while choosing the dashboard, including the permission lookup, is
                // logged and ends as a bare 400.
                return BadRequest();
            }
        }

        /// Pobranie pliku *.mrt dla administratora
        public async Task<IActionResult> GetXml(string id)
        {
            try
            {
                // Only the account whose name equals Supervisor.Login may download. Every other
                // user, like a missing report, gets 404 rather than 403.
                if (User.Identity?.Name != Supervisor.Login)
                    return NotFound();

                var report = await GetReportInternalAsync(id);
                if (report is null)
                    return NotFound();

                using var memoryStream = new MemoryStream();
                report.Save(memoryStream);
                // ToArray copies the bytes before the using declaration disposes the stream, so
                // the file result still holds the data when it is written after the method
                // returns.
                return File(memoryStream.ToArray(), "application/xml", report.ReportName + ".mrt");
            }
            catch (Exception exception)
            {
                logger.LogError(exception, exception.Message);
                return StatusCode(500);
            }
        }

        [HttpPost]
        public async Task<IActionResult> SetStartup([FromBody]SetStartupDto dto)
        {
            try
            {
                // The id and the checkbox state go to the service unchanged. An exception becomes
                // an error toast, not an HTTP error status.
                await service.SetDefault(dto.DashboardId, dto.Checked);
                return ToastrExtensions.ToastrResult(this, "Zapisano ustawienia.", Toastr.MessageType.Success);
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "");
                return ToastrExtensions.ToastrResult(this, "Nie udało się zapisać ustawień.", Toastr.MessageType.Error);
            }             
        }

        [HttpPost]
        public async Task<IActionResult> Share(DashboardPreviewViewModel viewModel)
        {
            try
            {
                // An invalid model, a false result from the service and an exception all fall
                // through to the single error toast at the end.
                if (ModelState.IsValid)
                {
                    if (await service.ShareAsync(viewModel))
                    {
                        return ToastrExtensions.ToastrResult(this, "Pomyślnie udostępniono.", Toastr.MessageType.Success);
                    }
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
            }
            return ToastrExtensions.ToastrResult(this, "Nie udało się udostępnić.", Toastr.MessageType.Error);
        }
        /// <summary>
        /// There is no try/catch here, so a failure while loading the report leaves the action as
        /// an unhandled exception instead of a toast or status code.
        /// </summary>
        public async Task<IActionResult> GetReportAsync(string id)
        {
            var report = await GetReportInternalAsync(id);
            return StiNetCoreViewer.GetReportResult(this, report);
        }

        [HttpPost]
        public async Task<IActionResult> ChangeNameAsync(ChangeNameDashboardViewModel dashboard)
        {
            try
            {
                if (ModelState.IsValid)
                {
                    // As in Share, an invalid model or a false result reaches the error toast
                    // below. Only an exception is also logged, together with the dashboard id.
                    if (await service.ChangeName(dashboard.DashboardId, dashboard.DashboardName))
                    {
                        return ToastrExtensions.ToastrResult(this, "Pomyślnie zmieniono nazwę.", Toastr.MessageType.Success);
                    }
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "Nieudana zmiana nazwy dashboardu " + dashboard.DashboardId);
            }
            return ToastrExtensions.ToastrResult(this, "Nie można zmienić nazwy.", Toastr.MessageType.Error);
        }

        /// <summary>
        /// The single loading point for the viewer, the exports and the .mrt download, so a change
        /// in how reports are fetched applies to all of them.
        /// </summary>
        private Task<StiReport> GetReportInternalAsync(string id)
        {
            return service.GetStiReportAsync(id);
        }

        /// <summary>
        /// On top of the controller-wide sign-in requirement, this action also needs the
        /// RequireDashboardAdmin policy.
        /// </summary>
        [Authorize(Policy = "RequireDashboardAdmin")] 
        [HttpPost]
        public async Task<IActionResult> DeleteAsync(string guid)
        {
            try
            {
                if (await service.DeleteAsync(guid))
                {
                    this.AddToastr("Pomyślnie usunięto dashboard.", Toastr.MessageType.Success);
                    // The redirect carries no id, so Index picks the default or the alphabetically
                    // first remaining dashboard.
                    return RedirectToAction(nameof(Index));
                }
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
            }
            this.AddToastr("Nie udało się usunąć.", Toastr.MessageType.Error);
            // On failure the user is sent back to the dashboard they tried to delete, with the
            // error toast.
            return RedirectToAction(nameof(Index), new { id = guid });
        }

        public async Task<IActionResult> GetAvatar(string id)
        {
            try
            {
                // Stored avatar bytes are sent as PNG. When the service finds none, the static
                // default image path is served instead.
                var avatar = await service.GetAvatar(id);
                if (avatar is not null)
                    return File(avatar.File, "image/png");
                else
                    return File("/img/avatars/default.png", "image/png");
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                return BadRequest();
            }
        }

        /// <summary>
        /// Each export loads the report the same way and differs only in the output format handed
        /// to the report library.
        /// </summary>
        public async Task<IActionResult> ExportPdfAsync(string id)
        {
            var report = await GetReportInternalAsync(id);
            return StiNetCoreReportResponse.ResponseAsPdf(report);
        }

        public async Task<IActionResult> ExportXlsxAsync(string id)
        {
            var report = await GetReportInternalAsync(id);
            return StiNetCoreReportResponse.ResponseAsExcel2007(report);
        }
        public async Task<IActionResult> ExportPngAsync(string id)
        {
            var report = await GetReportInternalAsync(id);
            return StiNetCoreReportResponse.ResponseAsPng(report);
        }
        /// <summary>
        /// Hands the report viewer's callback requests to the report library's event handling.
        /// </summary>
        public IActionResult ViewerEvent()
        {
            return StiNetCoreViewer.ViewerEventResult(this);
        }

        public IActionResult DesignReport(string id)
        {
            // Editing happens in the Designer controller; this action only forwards the same id to
            // its Index action.
            return RedirectToAction("Index", "Designer", new { id = id });
        }
        /// <summary>
        /// Reachable without signing in. With no user, code "401" goes to the login page and any
        /// other code goes to the Identity error page with that code. With a user, a numeric 403 or
        /// 404 gets its own message; for example "404" parses to NotFound. Other codes, including
        /// non-numeric ones such as "abc", fall through to the exception stored by the exception
        /// handler.
        /// </summary>
        [AllowAnonymous]
        public async Task<IActionResult> ErrorAsync(string code)
        {
            try
            {
                logger.LogTrace("Home/Error with code " + code);
                var user = await userManager.GetUserAsync(this.User);
                if (user is null)
                {
                    logger.LogTrace("Home/Error without user");
                    if (code == "401")
                    {
                        return LocalRedirect("/Identity/Account/Login");
                    }
                    return LocalRedirect("/Identity/Error?code=" + code);
                }
                else
                {
                    if (int.TryParse(code, out var result))
                    {
                        System.Net.HttpStatusCode eCode = (System.Net.HttpStatusCode)result;
                        switch (eCode)
                        {
                            case System.Net.HttpStatusCode.Forbidden:
                                return View(new ErrorViewModel
                                {
                                    Title = "Brak dostępu",
                                    Message = "Nie masz dostępu do przeglądania wybranego zasobu.",
                                    Advice = "Skontaktuj się z administratorem aby uzyskać dostęp lub wybierz inny element."
                                });
                            case System.Net.HttpStatusCode.NotFound:
                                return View(new ErrorViewModel
                                {
                                    Title = "Nie znaleziono",
                                    Message = "Obiekt pod wpisanym adresem nie istnieje.",
                                    Advice = "Wybierz inny element."
                                });
                        }
                    }
                    var handler = HttpContext.Features.Get<Microsoft.AspNetCore.Diagnostics.IExceptionHandlerPathFeature>();
                    // Only an ApplicationHandledException has its message shown as it is. Any
                    // other exception is logged and replaced by a generic message.
                    if (handler?.Error is ApplicationHandledException aex)
                    {
                        return View(new ErrorViewModel()
                        {
                            Title = "Przepraszamy",
                            Message = aex.Message,
                            Advice = "Zgłoś zdarzenie administratorowi i wybierz inny element."
                        });
                    }
                    logger.LogError(handler.Error, "Identity/Error");
                    return View(new ErrorViewModel()
                    {
                        Title = "Przepraszamy",
                        Message = "Wystąpił nieoczekiwany błąd.",
                        Advice = "Wybierz inny element."
                    });
                }
            }
            catch (Exception exc)
            {
                // If building the error page fails, a generic message is still rendered rather
                // than raising a second error.
                logger.LogError(exc, "Home/Error");
                return View(new ErrorViewModel()
                {
                    Title = "Przepraszamy",
                    Message = "Wystąpił nieoczekiwany błąd.",
                    Advice = "Wybierz inny element."
                });
            }
        }
        #region Models
        /// <summary>
        /// Bound from the JSON body of SetStartup; Checked is the checkbox state sent together with
        /// the dashboard id.
        /// </summary>
        public class SetStartupDto
        {
           public string  DashboardId { get; set; }
           public bool Checked { get; set; }  
        }
        /// <summary>
        /// Form model for ChangeNameAsync; its validation state decides whether the rename is tried
        /// at all.
        /// </summary>
        public class ChangeNameDashboardViewModel
        {
            public string DashboardId { get; set; }
            public string DashboardName { get; set; }
        }
        #endregion
    }
}
