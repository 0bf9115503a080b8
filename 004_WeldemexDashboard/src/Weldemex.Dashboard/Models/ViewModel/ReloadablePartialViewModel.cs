/*
 * Wraps an inner partial view's name, its model and a reload path; the constants give a wrapper
 * class name and two data keys.
 */
namespace Weldemex.Dashboard.Models.ViewModel
{
    public class ReloadablePartialViewModel
    {
        public const string WRAPPER_CLASS = "reloadable-partial";
        public const string PATH_DATA_KEY = "reload-path";
        public const string NAME_DATA_KEY = "partial-name";
        public string InnerPartialName { get; set; }
        public object InnerPartialModel { get; set; }
        public string ReloadPath { get; set; }
    }
}
