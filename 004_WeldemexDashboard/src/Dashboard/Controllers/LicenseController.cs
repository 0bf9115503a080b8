/*
 * API endpoint that activates a license from a NIP and PIN pair. Success returns 200, a refused
 * activation returns 400 with the service's message, and an exception returns 500.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Weldemex.Dashboard.Services.License;
using System;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Controllers
{
    [Route("api/[controller]/[action]/")]
    [ApiController]
    public class LicenseController : ControllerBase
    {
        private readonly ILicenseService service;
        private readonly ILogger<LicenseController> logger;
        public LicenseController(ILicenseService service, ILogger<LicenseController> logger)
        {
            this.service = service;
            this.logger = logger;
        }

        [HttpPost]
        public async Task<IActionResult> Activate(LicenseViewModel model)
        {
            try
            {
                var result = await service.ActivateAsync(model.NIP, model.PIN);
                // A refused activation is a result, not an exception. Its ErrorMessage goes back
                // as a JSON object with a single message property.
                if (result.Succeeded)
                    return Ok();
                else
                    return BadRequest(new { message = result.ErrorMessage });
            }
            catch (Exception exc)
            {
                logger.LogError(exc, "");
                return StatusCode(500);
            }
        }
        /// <summary>
        /// Because of ApiController, this complex parameter is bound from the request body.
        /// </summary>
        public class LicenseViewModel
        {
            public string NIP { get; set; }
            public string PIN { get; set; }
        }
    }
}
