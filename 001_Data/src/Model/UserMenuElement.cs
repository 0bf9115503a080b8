/*
 * Links a user to a document element in their menu. Only TypeString is stored, since Type is
 * NotMapped.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Data
{
    public class UserMenuElement {
        [Key]
        public int Id { get; set; }

        public string UserId { get; set; }

        public int ElementId { get; set; }

        /// <summary>
        /// The getter writes the enum name. The private setter lets the loaded text be parsed back
        /// into Type through ParseEnum.
        /// </summary>
        public string TypeString {get { return Type.ToString(); } private set { Type = value.ParseEnum<DocumentType>(); }}

        [NotMapped]
        public DocumentType Type { get; set; }
    }
}
