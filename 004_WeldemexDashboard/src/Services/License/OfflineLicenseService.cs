/*
 * Swaps the server-backed login, logout and refresh for local answers, while registration,
 * activation and license lookup fall through to LicenseService. Because the class lists
 * ILicenseService again, its explicit implementations take over those three interface members, and
 * calls through the interface never reach the network. Calls made inside the base class, such as
 * the Login in ActivateAsync(nip, pin), still use the network versions. Each issued token is a
 * fresh random GUID string with no server meaning.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Repository;

namespace Weldemex.Dashboard.Services.License;
public class OfflineLicenseService : LicenseService, ILicenseService
{
    public OfflineLicenseService(HttpClient httpClient, 
        ILogger<Services.License.LicenseService> logger, 
        UserManager<AppUser> userManager, 
        ILicenseRepository licenseReposotory, 
        IWebHostEnvironment currentEnvironment) : 
        base(httpClient, 
            logger, 
            userManager, 
            licenseReposotory,
            currentEnvironment)
    {
    }

    Task<HttpLicenseServerResponse> ILicenseService.Login(string userLogin, string password)
    {
        // Only Supervisor.Login is checked, against Supervisor.Password.
        if(userLogin == Supervisor.Login)
        {
            if(password == Supervisor.Password)
            {
                return Task.FromResult(new HttpLicenseServerResponse() { Success = true, Data = new TokenData() { RefreshToken = Guid.NewGuid().ToString(), Token = Guid.NewGuid().ToString() } });
            }
            else
            {
                return Task.FromResult(new HttpLicenseServerResponse() { Success = false, Message = "Serwer licencji nie zezwala na logowanie", ErrorCode = null });
            }
        }
        else
        {
            // Any other login succeeds whatever the password, with new GUID tokens.
            return Task.FromResult(new HttpLicenseServerResponse() { Success = true, Data = new TokenData() { RefreshToken = Guid.NewGuid().ToString(), Token = Guid.NewGuid().ToString() } });
        }
    }
    Task<bool> ILicenseService.Logout(string id)
    {
        return Task.FromResult(true);
    }
    Task<(bool success, string token, string refreshToken)> ILicenseService.Refresh(string refreshToken, string token)
    {
        // A refresh always succeeds and ignores both the incoming refresh token and the incoming
        // token.
        return Task.FromResult<(bool success, string token, string refreshToken)>((true, Guid.NewGuid().ToString(), Guid.NewGuid().ToString()));
    }
}
