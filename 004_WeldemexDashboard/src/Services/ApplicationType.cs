/*
 * Lists the three client kinds: web, desktop and mobile.
 */
namespace Weldemex.Dashboard.Services
{
    public enum ApplicationType
    {
        Web,
        Desktop,
        Mobile
    }
}
