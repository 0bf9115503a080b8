/*
 * The JSON body for license activation, serialized with its property names as written.
 */
namespace Weldemex.Dashboard.Services.License;

public class LicenseDataForKey
{
    public string Pin { get; set; }
    public string Nip { get; set; }
}
