/*
 * Key/value configuration entry with an optional byte payload; the two-argument constructor fills
 * the key and the value.
 */
using DevExpress.Xpo;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Weldemex.BI.Data.Model
{
    public class ApplicationConfiguration
    {
        public ApplicationConfiguration()
        {
        }

        public ApplicationConfiguration(string key, string value)
        {
            Key = key;
            Value = value;
        }
        #region Constants
        /// <summary>
        /// Key under which printing settings are stored.
        /// </summary>
        public const string PrintingSettings = "PRINTING_SETTINGS";
        #endregion
        /// <summary>
        /// The key is marked with the XPO Key attribute, not the data annotations one.
        /// </summary>
        [DevExpress.Xpo.Key]
        public string Key { get; set; }
        public string Value { get; set; }
        public byte[] Data { get; set; }
    }
}
