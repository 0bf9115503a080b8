/*
 * Join entity that links a Spreadsheet to a user identified by a string UserId, with an Edit flag
 * for each link and a virtual Spreadsheet navigation.
 */
using DevExpress.Xpo;
using DevExpress.Xpf.DataAccess.EFExtensionsCore.Utils;
using DevExpress.Mvvm;
using System.ComponentModel.DataAnnotations.Schema;

namespace Weldemex.BI.Data.Model
{
    public class SpreadsheetUser
    {
        public int SpreadsheetId { get; set; }
        public virtual Spreadsheet Spreadsheet { get; set; }
        public bool Edit { get; set; }
        // identity string
        public string UserId { get; set; }
    }
}
