/*
 * Holds a title, a message and advice text for an error display.
 */
namespace Weldemex.Dashboard.Models.ViewModel
{
    public class ErrorViewModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Advice { get; set; }
    }
}
