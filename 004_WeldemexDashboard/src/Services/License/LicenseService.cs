/*
 * Talks to a remote license server over a shared HttpClient and keeps the local license record
 * through ILicenseRepository. Each public call serializes a request to JSON, posts it to a fixed
 * relative endpoint, and reads the JSON reply into a response envelope. Register, both
 * ActivateAsync overloads and Logout set the client's default bearer header, and that header stays
 * on the client for every later request. ActivateAsync(nip, pin) must log in as Supervisor.Login
 * and store the returned tokens before it can call the activation endpoint. The local license is
 * saved only when its type matches the hosting environment.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Logging;
using Weldemex.Dashboard.Data;
using Weldemex.Dashboard.Data.Models;
using Weldemex.Dashboard.Models;
using Weldemex.Dashboard.Repository;
using Weldemex.Dashboard.Services.License.dto;
using Log = Serilog.Log;

namespace Weldemex.Dashboard.Services.License;

public class LicenseService : ILicenseService
{
    /// <summary>
    /// Shared by every call in this class. Its DefaultRequestHeaders.Authorization value persists
    /// between calls, so a request sends whatever bearer token the last setter left there.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly ILogger<LicenseService> _logger;
    private readonly UserManager<AppUser> _userManager;
    private readonly ILicenseRepository licenseReposotory;
    private readonly IWebHostEnvironment currentEnvironment;
    private const string _activateLicense = "/api/License/Activate";
    private const string _registerUrl = "/api/Account/Register";
    private const string _loginUrl = "/api/Account/LoginWithSilentRegistration";
    private const string _adminLoginUrl = "/api/Administrative/Login";
    private const string _logoutUrl = "/api/Account/Logout";
    private const string _refreshUrl = "/api/Account/Refresh";

    public LicenseService(HttpClient httpClient, ILogger<LicenseService> logger, UserManager<AppUser> userManager, ILicenseRepository licenseReposotory, IWebHostEnvironment currentEnvironment)
    {
        _httpClient = httpClient;
        _logger = logger;
        _userManager = userManager;
        this.licenseReposotory = licenseReposotory;
        this.currentEnvironment = currentEnvironment;
    }

    public async Task<bool> Register(string userLogin, string userToken)
    {
        _logger.LogTrace("Register " + userLogin);
        // The token goes into the client defaults rather than onto this one request, so it also
        // travels with every later request on this client.
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken);
        var license = await licenseReposotory.GetActiveLicense();
        // With no active license, Nip and LicenseKey are sent as empty strings and the server
        // decides.
        var nip = "";
        var key = "";
        if (license != null)
        {
            nip = license.Nip;
            key = license.LicenseKey;
        }

        var response = await SendPost(_registerUrl, new RegisterUserRequest
        {
            UserLogin = userLogin,
            Nip = nip,
            LicenseKey = key,
            IsAdmin = true
        });
        _logger.LogTrace($"Register StatusCode = {response.StatusCode}");
        // A non-200 status returns false, but a 200 whose body has Success false throws. Callers
        // must handle both outcomes.
        if (response.StatusCode == HttpStatusCode.OK)
        {
            var responseContent = await Deserialize<HttpLicenseServerResponse>(response);

            if (!responseContent.Success)
            {
                throw new HttpRequestException(responseContent?.Message ?? "Incorect the deserialized data");
            }
            _logger.LogTrace("Success register " + userLogin);
            return true;
        }

        _logger.LogTrace("Not register " + userLogin);
        return false;
    }

    public async Task<HttpLicenseServerResponse> Login(string userLogin, string password)
    {
        try
        {
            _logger.LogTrace("Login " + userLogin);
            // Supervisor.Login goes to the administrative endpoint with its password. Every other
            // login goes to the silent-registration endpoint, and its password is never sent.
            return userLogin == Supervisor.Login ? await ServiceLoginAsync(userLogin, password) : await BaseLogin(userLogin);
        }
        catch (Exception ex)
        {
            // Network, HTTP and JSON failures all end here and become the generic failure envelope
            // below, so Login itself does not throw.
            _logger.LogError(ex, ex.Message);
        }

        return new HttpLicenseServerResponse
        {
            Success = false,
            Message = "Błąd połaczenia z serwerem licencji.",
            ErrorCode = null,
            Data = null
        };
    }

    private async Task<HttpLicenseServerResponse> BaseLogin(string userLogin)
    {
        var license = await licenseReposotory.GetActiveLicense();
        var key = "";
        if (license != null)
        {
            key = license.LicenseKey;
        }

        var response = await SendPost(_loginUrl, new LoginUserRequest
        {
            UserLogin = userLogin,
            LicenseKey = key
        });
        _logger.LogTrace($"BaseLogin StatusCode = {response.StatusCode}");
        // Only status 500 maps to this fixed refusal. Any other status, including other errors, is
        // parsed as an envelope from the body.
        if (response.StatusCode == HttpStatusCode.InternalServerError)
        {
            return new HttpLicenseServerResponse
            {
                Success = false,
                Message = "Serwer licencji nie zezwala na logowanie",
                Data = null,
                ErrorCode = null
            };
        }
        var responseContent =  await Deserialize<HttpLicenseServerResponse>(response);
        return responseContent;
    }

    private async Task<HttpLicenseServerResponse> ServiceLoginAsync(string userLogin, string password)
    {
        // The anonymous object serializes as {"Login":…,"Password":…} under the default options in
        // SendPost.
        var response = await SendPost(_adminLoginUrl, new { Login = userLogin, Password = password });
        _logger.LogTrace($"ServiceLoginAsync StatusCode = {response.StatusCode}");
        if (response.StatusCode == HttpStatusCode.InternalServerError)
        {
            return new HttpLicenseServerResponse
            {
                Success = false,
                Message = "Serwer licencji nie zezwala na logowanie",
                Data = null,
                ErrorCode = null
            };
        }

        var responseContent = await Deserialize<HttpLicenseServerResponse>(response);
        return responseContent;
    }

    public async Task<(bool success, string token, string refreshToken)> Refresh(string refreshToken, string token)
    {
        var response = await SendPost(_refreshUrl, new RefreshTokenRequest
        {
            RefreshToken = refreshToken,
            Token = token
        });
        _logger.LogTrace($"Refresh StatusCode = {response.StatusCode}");
        // On a failed status, the body is parsed only for logging. If it cannot be parsed, the
        // error is logged and the method still returns (false, "", "").
        if (!response.IsSuccessStatusCode)
        {
            try
            {
                RefreshResponse responseContent = await Deserialize<RefreshResponse>(response);
                _logger.LogTrace($"Refresh failed, Success = {responseContent.Success}  Message = {responseContent.Message}.");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "");
            }

            return (false, "", "");
        }

        // On success, the tokens are taken straight from the body. Success is logged but not
        // checked.
        var responseContentOk = await Deserialize<RefreshResponse>(response);
        _logger.LogTrace($"Refresh success, Success = {responseContentOk.Success}.");
        return (true, responseContentOk.Token, responseContentOk.RefreshToken);
    }

    public async Task<Result> ActivateAsync(string nip, string pin)
    {
        // Activation needs Supervisor.Login to exist in the local identity store before anything
        // is sent.
        var user = await _userManager.FindByNameAsync(Supervisor.Login);
        if (user == null)
        {
            return Result.Failed("Nieudana próba logowania.");
        }

        // This call binds to LicenseService.Login even in a derived class, so it always reaches
        // the license server.
        var result = await Login(Supervisor.Login, Supervisor.Password);
        if (!result.Success)
        {
            return Result.Failed("Nieudana próba autoryzacji aplikacji przez serwer licencji.");
        }

        // The Supervisor tokens are stored before activation, and the overload below reads
        // currentUser.Token for its bearer header.
        await licenseReposotory.UpdateLicenseTokenAsync(user, result.Data.Token, result.Data.RefreshToken);

        var res = await ActivateAsync(nip, pin, user);

        return res;
    }

    public async Task<Result> ActivateAsync(string nip, string pin, AppUser currentUser)
    {
        try
        {
            _logger.LogTrace("ActivateLicenseAsync");
            _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", currentUser.Token);
            var data = new LicenseDataForKey() { Pin = pin, Nip = nip };
            var message = JsonSerializer.Serialize(data);
            // The request is built by hand with an absolute Uri from BaseAddress rather than
            // through SendPost, but the JSON body has the same shape.
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = new Uri(_httpClient.BaseAddress, _activateLicense),
                Content = new StringContent(message, Encoding.UTF8, "application/json")
            };
            var response = await _httpClient.SendAsync(request);
            _logger.LogTrace($"ActivateLicenseAsync StatusCode = {response.StatusCode}");
            if (response.StatusCode == HttpStatusCode.OK)
            {
                var responseContent = await Deserialize<HttpLicenseInfoFullResponse>(response);

                if (!responseContent.Success)
                {
                    throw new HttpRequestException(responseContent?.Message ?? "Incorect the deserialized data");
                }

                var newLicense = responseContent.Data;

                // A demo environment accepts only type "Demo", and any other environment accepts
                // only "Full". For example, a "Full" license returned to a demo host is not saved
                // and falls through to the failure result.
                if ((currentEnvironment.IsDemo() && newLicense.Type == "Demo") || (!currentEnvironment.IsDemo() && newLicense.Type == "Full"))
                {
                    await licenseReposotory.AddNewLicenseAsync(nip, pin, newLicense);
                    // The bool is converted to a Result by the Result type's implicit conversion.
                    return true;
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, ex.Message);
        }

        // Reached by a non-200 status, a type mismatch or any caught exception, so all of these
        // report the same message.
        return Result.Failed("Nie można pobrać informacji o licencji, sprawdź NIP i PIN.");
    }

    public async Task<bool> Logout(string userToken)
    {
        _logger.LogTrace("Logout");
        _httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", userToken);
        // The logout post has an empty body. The status code is not checked, only the body's
        // Success flag.
        var response = await SendPost(_logoutUrl);
        var responseContent = await Deserialize<HttpLicenseServerResponse>(response);

        if (responseContent.Success)
        {
            return true;
        }

        // A body with Success false throws instead of returning false.
        throw new HttpRequestException(responseContent?.Message ?? "Incorect the deserialized data");
    }

    /// <summary>
    /// The namespace-qualified return type is needed because inside this class the plain name
    /// License resolves to the nested class declared below.
    /// </summary>
    public Task<Data.Models.License> GetActiveLicense()
    {
        return licenseReposotory.GetActiveLicense();
    }

    public Task<string> GetNIPAsync()
    {
        return licenseReposotory.GetNIPAsync();
    }

    #region Helpers

    /// <summary>
    /// Uses default JsonSerializer options, so property names are written as declared, e.g.
    /// UserLogin, LicenseKey.
    /// </summary>
    private async Task<HttpResponseMessage> SendPost<TData>(string url, TData objectToSerialize) 
        where TData : class
    {
        var serializedObject = JsonSerializer.Serialize(objectToSerialize);
        var content = new StringContent(serializedObject, Encoding.UTF8, "application/json");

        var result = await _httpClient.PostAsync(url, content);
        return result;
    }

    private async Task<HttpResponseMessage> SendPost(string url)
    {
        // An empty body still carries a JSON content type.
        var content = new StringContent("", Encoding.UTF8, "application/json");
        
        var result = await _httpClient.PostAsync(url, content);
        return result;
    }

    /// <summary>
    /// Matching is case-insensitive, so "token" fills Token. An empty or non-JSON body makes
    /// JsonSerializer throw a JsonException.
    /// </summary>
    private static async Task<TResponse> Deserialize<TResponse>(HttpResponseMessage httpResponseMessage) where TResponse : class
    {
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true
        };
        var json = await httpResponseMessage.Content.ReadAsStringAsync();
        return JsonSerializer.Deserialize<TResponse>(json, options);
    }

    /// <summary>
    /// The shape of a refresh reply. Token and RefreshToken are returned to the caller on success.
    /// </summary>
    public class RefreshResponse
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The activation reply envelope. Data is passed whole to AddNewLicenseAsync when the type
    /// check passes.
    /// </summary>
    class HttpLicenseInfoFullResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public LicenseInfoFull Data { get; set; }
    }
    

    public class SystemInfo
    {
        public string System { get; set; }
        public List<string> Types { get; set; }
    }

    public class LicenseInfo
    {
        public string LicenseKey { get; set; }
        public string Pin { get; set; }
        public string Nip { get; set; }
    }

    /// <summary>
    /// This nested type hides Data.Models.License within this class.
    /// </summary>
    class License
    {
        public int Id { get; set; }
        public string Nip { get; set; }
        public string Type { get; set; }
        public string System { get; set; }
        public string Pin { get; set; }
        public string PrivateKey { get; set; }
        public string LicenseKey { get; set; }
        public string Version { get; set; }
        public int Seats { get; set; }
        public DateTime Expiration { get; set; }
        public bool IsActivated { get; set; }
    }

    #endregion
}
