/*
 * Pairs a dashboard id with its name; only this assembly can set them.
 */
using Weldemex.Dashboard.Data.Models;

namespace Weldemex.Dashboard.Models.Dto
{
    public class Dashboard
    {
        public string DashboardId { get; internal set; }
        public string Name { get; internal set; }
    }
}
