using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Models.ViewModel;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using static Weldemex.Dashboard.Common.LicenseClaimType;
using Microsoft.Extensions.Configuration;

namespace Weldemex.Dashboard.Services.License
{
    /// <summary>
    /// Talks to the license server: login, token refresh, logout and activation. Refresh takes
    /// (refreshToken, token) but returns (success, token, refreshToken), so the order is reversed
    /// between input and output. Check success before using the returned pair. ActivateAsync has
    /// two overloads, one with the AppUser doing the activation and one without.
    /// </summary>
    public interface ILicenseService
    {
        /// <summary>
        /// Log the user in to the licence server.
        /// </summary>
        /// <param name="userLogin"></param>
        /// <param name="password"></param>
        /// <returns>Instance of the <see cref="HttpLicenseServerResponse"/></returns>
        Task<HttpLicenseServerResponse> Login(string userLogin, string password);

        /// <summary>
        /// Refresh jwt on the server.
        /// </summary>
        /// <param name="refreshToken">Token to refresh.</param>
        /// <param name="token">Refreshed token.</param>
        Task<(bool success, string token, string refreshToken)> Refresh(string refreshToken, string token);
        /// <summary>
        /// Logout from the server.
        /// </summary>
        Task<bool> Logout(string id);

        /// <summary>
        /// Activates license to the aplication.
        /// </summary>
        /// <param name="nip"></param>
        /// <param name="pin"></param>
        /// <param name="currentUser"></param>
        /// <returns></returns>
        Task<Result> ActivateAsync(string nip, string pin, AppUser currentUser);

        /// <summary>
        /// Activates license to the aplication.
        /// </summary>
        /// <param name="nip"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        Task<Result> ActivateAsync(string nip, string pin);

        /// <summary>
        /// Gets active license.
        /// </summary>
        Task<Data.Models.License> GetActiveLicense();

        /// <summary>
        /// Gets current NIP.
        /// </summary>
        Task<string> GetNIPAsync();
    }
}
