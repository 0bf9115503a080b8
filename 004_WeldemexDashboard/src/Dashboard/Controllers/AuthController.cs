/*
 * Exposes a small API under api/Auth/{action}/ for client sessions: a connection check open to
 * anonymous callers, a session refresh and a logout. The connection check and the refresh go
 * through IAuthService, and their exceptions become 400. Logout calls SmSignInManager directly.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Identity;
using Weldemex.Dashboard.Services;

namespace Weldemex.Dashboard.Controllers
{
    /// <summary>
    /// With the Async suffix trimmed by MVC, the routes are api/Auth/CheckConnection/,
    /// api/Auth/Refresh/ and api/Auth/Logout/. [ApiController] requires this attribute routing.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]/")]
    public class AuthController : Controller
    {
        private readonly SmSignInManager _signInManager;
        private readonly ILogger<AuthController> logger;
        private readonly IAuthService service;

        public AuthController(SmSignInManager _signInManager, ILogger<AuthController> logger, IAuthService service)
        {
            this._signInManager = _signInManager;
            this.logger = logger;
            this.service = service;
        }

        [AllowAnonymous]
        public async Task<IActionResult> CheckConnectionAsync()
        {
            try
            {
                var result = await service.CheckConnectionAsync();
                return Unauthorized(result);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Maps a successful refresh to 200 and a refused one to 401, which keeps both apart from a
        /// failure inside the service (400).
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Refresh()
        {
            try
            {
                var result = await service.RefreshAsync();
                if (result.Succeeded)
                {

                    return Ok();
                }
                else
                {
                    return Unauthorized();
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
                return BadRequest();
            }
        }

        /// <summary>
        /// Always answers 200; a failed sign-out is logged but not reported to the caller.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult> Logout()
        {
            try
            {
                logger.LogTrace("Logout desktop session.");
                await _signInManager.SignOutAsync();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "");
            }

            return Ok();
        }
    }

}
