/*
 * The common reply envelope from the license server. Data carries the token pair returned on
 * login.
 */
namespace Weldemex.Dashboard.Services.License;

#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
public class HttpLicenseServerResponse
{
    /// <summary>
    /// Defaults to false, so a body that lacks the field reads as a failure.
    /// </summary>
    public bool Success { get; set; } = false;
    public string? Message { get; set; }
    public TokenData? Data { get; set; }
    public string? ErrorCode { get; set; }
}

public class TokenData
{
    public string Token { get; set; }
    public string RefreshToken { get; set; }
}
#pragma warning disable CS8618 // Non-nullable field must contain a non-null value when exiting constructor. Consider declaring as nullable.
