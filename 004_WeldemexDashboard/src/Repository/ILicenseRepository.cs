using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Services.License;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Weldemex.Dashboard.Repository
{
    /// <summary>
    /// Storage side of licensing: license records, the application address, the NIP, the desktop
    /// version and the license tokens.
    /// </summary>
    public interface ILicenseRepository
    {
        /// <summary>
        /// Change the addres in the db.
        /// </summary>
        /// <param name="applicationAddres"></param>
        /// <returns></returns>
        Task<bool> ChangeApplicationAddres(string applicationAddres);

        /// <summary>
        /// Gets active license.
        /// </summary>
        /// <returns><see cref="License"/> or null</returns>
        Task<License> GetActiveLicense();

        /// <summary>
        /// Gets applicationId
        /// </summary>
        /// <returns></returns>
        string GetApplicationAddres();

        /// <summary>
        /// Add new <see cref="License"/> to the database.
        /// </summary>
        /// <param name="nip"></param>
        /// <param name="pin"></param>
        /// <param name="licenseInfoFull"></param>
        /// <returns></returns>
        Task AddNewLicenseAsync(string nip, string pin, LicenseInfoFull licenseInfoFull);

        /// <summary>
        /// Gets current version of the desktop app.
        /// </summary>
        /// <returns></returns>
        Task<string> GetDesktopVersion();

        /// <summary>
        /// Gets NIP.
        /// </summary>
        /// <returns></returns>
        Task<string> GetNIPAsync();

        /// <summary>
        /// Check if license ia active.
        /// </summary>
        /// <returns></returns>
        Task<bool> LicenseIsActive();

        /// <summary>
        /// Gets list of licenses.
        /// </summary>
        /// <returns></returns>
        Task<List<License>> GetList();

        /// <summary>
        /// Update main licence token and refresh token.
        /// </summary>
        /// <param name="user"></param>
        /// <param name="token"></param>
        /// <param name="refreshToken"></param>
        /// <returns></returns>
        Task UpdateLicenseTokenAsync(AppUser user, string token, string refreshToken);

        /// <summary>
        /// Overload for callers that hold only the user id, not a loaded AppUser. Pass the token
        /// and refresh token from the same response as a pair.
        /// </summary>
        Task UpdateLicenseTokenAsync(string userId, string token, string refreshToken);
    }
}
