/*
 * Join row linking a team to a dashboard, with an Edit flag per link.
 */
namespace Weldemex.Dashboard.Data.Models
{
    public class DashboardTeam
    {
        public int TeamId { get; set; }
        public string DashboardId { get; set; }
        public Dashboard Dashboard { get; set; }
        public bool Edit { get; set; }
    }
}
