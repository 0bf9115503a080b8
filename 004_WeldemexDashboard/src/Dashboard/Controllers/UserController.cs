/*
 * API controller for the signed-in user's avatar and dashboard list, plus two endpoints open
 * without signing in: a redirect to the desktop installer and a credentials check that returns
 * permissions. Exceptions are logged and mapped to 400, except in Permissions, which answers 500.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Models.ViewModel;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services;

namespace Weldemex.Dashboard.Controllers
{
    [Authorize]
    [Route("api/[controller]/[action]/")]
    [ApiController]
    public class UserController : ControllerBase
    {
        private readonly IUserService userService;
        private readonly IDashboardService dashboardService;
        private readonly ILogger<UserController> logger;
        private readonly ILicenseRepository licenseRepository;

        public UserController(ILicenseRepository licenseRepository, IUserService userService, 
            IDashboardService dashboardService, ILogger<UserController> logger)
        {
            this.userService = userService;
            this.dashboardService = dashboardService;
            this.logger = logger;
            this.licenseRepository = licenseRepository;
        }

        /// <summary>
        /// AllowAnonymous lifts the controller-wide sign-in requirement for this action only.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public async Task<IActionResult> DownloadDesktop()
        {
            try
            {
                var version = await licenseRepository.GetDesktopVersion();
                // With no stored version the installer name uses "latest"; a stored version v
                // gives BI_Desktop-v.exe.
                var specVersion = version ?? "latest";
                var link = $"https://download.vendor.example/bi/desktop/BI_Desktop-{specVersion}.exe";
                return Redirect(link);
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                return BadRequest();
            }
        }

        [HttpPost]
        public async Task<IActionResult> ChangeAvatarAsync(ChangeAvatarViewModel data)
        {
            try
            {
                // Null or empty image data is rejected with 400 before the service is called. On
                // success the response body is a JSON true.
                if (string.IsNullOrEmpty(data.Image))
                    return BadRequest();

                await userService.ChangeAvatarAsync(data.Image);
                return Ok(true);
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                return BadRequest();
            }
        }

        [HttpPost]
        public async Task<IActionResult> SetDefaultAvatar()
        {
            try
            {
                // Resets the avatar through the service and answers with an empty 200 on success.
                await userService.SetDefaultAvatar();
                return Ok();
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                return BadRequest();
            }
        }

        [HttpGet]
        public async Task<IActionResult> GetDashboardsAsync()
        {
            try
            {
                // The list is returned as JSON exactly as the service gives it, with no user
                // argument passed from here.
                var dashboards = await dashboardService.GetDashboardsAsync();
                return Ok(dashboards);
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                return BadRequest();
            }
        }

        /// <summary>
        /// Open without signing in. The credentials from the JSON body go to TrySignIn: on success
        /// the result's Value is returned with 200, and on refusal its error message is sent as the
        /// body of a 403.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        public async Task<ActionResult> Permissions([FromBody] CredentialsModel userCreds)
        {
            try
            {
                var result = await userService.TrySignIn(userCreds);

                if (result.Succeeded)
                    return this.Ok(result.Value);

                return StatusCode(403, result.ErrorMessage);
            }
            catch (Exception exc)
            {
                logger.LogError(exc);
                return StatusCode(500);
            }
        }

    }
}
