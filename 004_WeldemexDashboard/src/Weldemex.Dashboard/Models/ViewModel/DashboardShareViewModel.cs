/*
 * Lists users and teams as ShareItem entries for one dashboard id.
 */
namespace Weldemex.Dashboard.Models.ViewModel
{
    public class DashboardShareViewModel
    {
        public List<ShareItem> Users { get; set; }
        public string DashboardId { get; set; }
        public List<ShareItem> Teams { get; set; }
    }
}
