/*
 * Wraps the DevExpress spreadsheet control around a model Spreadsheet and prunes the model's data
 * sources whose bound workbook object no longer exists.
 */
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Spreadsheet;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Spreadsheet.View
{
    public class SmSpreadsheetControl:SpreadsheetControl
    {
        public Data.Model.Spreadsheet Spreadsheet { get; set; }
        public bool CanSave { get; }
        public SmSpreadsheetControl(Data.Model.Spreadsheet spreadsheet)
        {
            Spreadsheet = spreadsheet;
            // Permission is evaluated once here, so later changes to the model do not update
            // CanSave.
            CanSave = DataPermissionService.CanSave(spreadsheet);
        }

        private bool ObjectExists(SpreadheetDataSource item)
        { 
            var sheets = ActiveWorksheet.Workbook.Worksheets.ToList();

            // Searches every worksheet for an object of the data source's kind with exactly the
            // same name. Any other kind counts as missing.
            switch (item.XLObjectType)
            { 
                case Weldemex.BI.Data.Model.XLObjectType.Table:
                    return sheets.Any(w => w.Tables.Any(x => x.Name == item.ObjectName)); 
                case Weldemex.BI.Data.Model.XLObjectType.PivotTable:
                    return sheets.Any(w => w.PivotTables.Any(x => x.Name == item.ObjectName));
                case Weldemex.BI.Data.Model.XLObjectType.Chart:
                    return sheets.Any(w => w.Charts.Any(x => x.Name == item.ObjectName)); 
                default: return false;
            } 
        }

        internal void ClearUnusedDataSources()
        {
            // Iterating over a ToList copy allows entries to be removed from DataSources during
            // the loop.
            foreach (SpreadheetDataSource item in Spreadsheet?.DataSources.ToList())
               if(!ObjectExists(item)) Spreadsheet?.DataSources.Remove(item);
        }
    }
}
