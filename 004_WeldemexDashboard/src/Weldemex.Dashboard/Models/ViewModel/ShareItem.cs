/*
 * One share entry: an id, a name, and separate preview and edit flags.
 */
namespace Weldemex.Dashboard.Models.ViewModel
{
    public class ShareItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public bool Preview { get; set; }
        public bool Edit { get; set; }
    }
}
