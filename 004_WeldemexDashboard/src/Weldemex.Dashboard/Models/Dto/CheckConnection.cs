/*
 * Carries two flags: whether the license is active and whether any users exist.
 */
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Models.Dto;

public class CheckConnection
{
    public bool LicenseIsActive { get; set; }
    public bool AnyUsers { get; set; }
}
