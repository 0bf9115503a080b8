/*
 * Stored spreadsheet content as bytes, with its name and modification date, tied to a spreadsheet
 * by SpreadsheetId.
 */
using System;

namespace Weldemex.Dashboard.Data.Models
{
    public class SpreadsheetFile
    {
        public int SpreadsheetId { get; set; }
        public byte[] Data { get; set; }
        public DateTime ModificationDate { get; set; }
        public string Name { get; set; }
    }
}
