/*
 * Adds toast helpers to MVC controllers and Razor pages, reusing Toastr.Create and its serializer
 * settings.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public static class ToastrExtensions
    {
        public static JsonResult ToastrResult(this Controller controller, string message, Toastr.MessageType type = Toastr.MessageType.Success, string title = "")
        {
            return controller.Json(Toastr.Create(message, type, title), Toastr.SerializerOptions);
        }

        /// <summary>
        /// Writes to TempData, which keeps the value until it is read, so the toast can appear
        /// after a redirect; a second call before that replaces the first toast.
        /// </summary>
        public static void AddToastr(this Controller controller, string message, Toastr.MessageType type = Toastr.MessageType.Success, string title = "")
        {
            Toastr.Create(message, type, title).AddToData(controller.TempData);
        }

        /// <summary>
        /// Same as the controller version, but writes to a PageModel's TempData.
        /// </summary>
        public static void AddToastr(this PageModel page, string message, Toastr.MessageType type = Toastr.MessageType.Success, string title = "")
        {
            Toastr.Create(message, type, title).AddToData(page.TempData);
        }
    }
}
