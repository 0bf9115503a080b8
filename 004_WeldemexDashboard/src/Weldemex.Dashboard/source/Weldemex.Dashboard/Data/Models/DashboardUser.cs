/*
 * Join row linking a user to a dashboard by UserId and DashboardId, with an Edit flag per link.
 */
namespace Weldemex.Dashboard.Data.Models
{
    public class DashboardUser
    {
        public string UserId { get; set; }
        public AppUser User { get; set; }
        public string DashboardId { get; set; }
        public Dashboard Dashboard { get; set; }
        public bool Edit { get; set; }
    }
}
