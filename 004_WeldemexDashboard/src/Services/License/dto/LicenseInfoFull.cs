/*
 * License details returned by activation. Type is compared with "Demo" or "Full" before the object
 * is stored.
 */
using System;

namespace Weldemex.Dashboard.Services.License;

public class LicenseInfoFull
{
    public string LicenseKey { get; set; }
    public string Type { get; set; }
    public string Version { get; set; }
    public int Seats { get; set; }
    public DateTime Expiration { get; set; }
    public DateTime? StartOn { get; set; }
}
