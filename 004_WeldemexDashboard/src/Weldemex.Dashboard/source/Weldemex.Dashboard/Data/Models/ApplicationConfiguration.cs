/*
 * Key/value settings row keyed by a string Key, with an optional byte array for binary payloads.
 * SeedData adds the keys named by the static fields to an empty table. The parameterless
 * constructor leaves Key and Value null.
 */
using System.ComponentModel.DataAnnotations;

namespace Weldemex.Dashboard.Data.Models
{
    public class ApplicationConfiguration
    {
        public static readonly string WEB_VERSION = "WEB_VERSION";
        public static readonly string NOTIFICATION_VERSION = "NOTIFICATION_VERSION";
        public static readonly string DESKTOP_VERSION = "DESKTOP_VERSION";
        public static readonly string PRINTING_SETTINGS = "PRINTING_SETTINGS";

        [Key]
        public string Key { get; set; }
        public string Value { get; set; }
        public byte[] Data { get; set; }

        public ApplicationConfiguration()
        {

        }

        public ApplicationConfiguration(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }
}
