/*
 * Carries a single Image string for an avatar change.
 */
namespace Weldemex.Dashboard.Models.ViewModel
{
    public class ChangeAvatarViewModel
    {
        public string Image { get; set; }
    }
}
