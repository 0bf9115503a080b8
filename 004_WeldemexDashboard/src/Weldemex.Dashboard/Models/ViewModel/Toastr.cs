/*
 * Builds toast notifications from a message, a type and a title. It turns them into camelCase JSON
 * either as a JsonResult or as a string stored in TempData under VIEW_DATA_KEY.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Weldemex.Dashboard.Models.ViewModel
{
    public static class Toastr
    {
        public const string VIEW_DATA_KEY = "ViewDataToastrKey";
        public const Toastr.MessageType defaulType = MessageType.Success;
        public const string defaultTitle = "";

        public static ViewModel Create(string message, Toastr.MessageType type = MessageType.Success, string title = "")
        {
            return new ViewModel()
            {
                Type = type,
                Message = message,
                Title = title
            };
        }

        public static JsonResult ToastrResult(string message, Toastr.MessageType type = MessageType.Success, string title = "")
        {
            // Passes the shared Newtonsoft settings, so the response uses camelCase names and a
            // string type.
            return new JsonResult(Create(message, type, title), SerializerOptions);
        }

        /// <summary>
        /// One shared instance: camelCase property names, enum values written as camelCase strings,
        /// and numeric enum values refused when reading. Create("Saved") serializes to
        /// {"type":"success","message":"Saved","title":""}.
        /// </summary>
        public static JsonSerializerSettings SerializerOptions { get; } = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Converters =
            {
                new StringEnumConverter(new CamelCaseNamingStrategy(), false)
            }
        };

        public class ViewModel
        {
            public Toastr.MessageType Type { get; set; }
            public string Message { get; set; }
            public string Title { get; set; }

            public string Serialize()
            {
                return JsonConvert.SerializeObject(this, SerializerOptions);
            }

            public void AddToData(ITempDataDictionary dataDictionary)
            {
                // The assignment replaces any earlier toast under the same key, so only the last
                // one added in a request remains.
                dataDictionary[VIEW_DATA_KEY] = Serialize();
            }
        }

        public enum MessageType
        {
            Info,
            Success,
            Warning,
            Error
        }
    }
}
