/*
 * Holds a dashboard's string Id and Name, with an explicit empty constructor.
 */
namespace Weldemex.Dashboard.Models.ViewModel
{
    public class DashboadDesignerViewModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DashboadDesignerViewModel()
        {
        }
    }
}
