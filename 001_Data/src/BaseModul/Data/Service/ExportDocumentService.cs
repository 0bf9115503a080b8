/*
 * Exports pivot grids, spreadsheets, reports and other printable controls to a file whose type is
 * chosen by a format code such as "PDF" or "XLSX". Each public Export method puts the
 * format-specific work into a callback and passes it to ShowSaveFileDialog. When both a path and a
 * document name are given, the callback writes straight to that path with no UI. Otherwise the
 * user picks a file in a save dialog and may have it opened afterwards. AttachmentFileDetails
 * turns a format code into a media type, file extension, page-fit flag and image options, which
 * the exporters use for image and page settings.
 */
namespace Weldemex.BI.Data
{
    using DevExpress.Xpf.PivotGrid;
    using DevExpress.Xpf.PivotGrid.Printing;
    using DevExpress.Xpf.Printing;
    using DevExpress.Xpf.Spreadsheet;
    using DevExpress.Xpo;
    using DevExpress.XtraPrinting;
    using DevExpress.XtraReports.UI;
    using DevExpress.XtraSpreadsheet.Export;
    using Microsoft.Win32;
    using Weldemex.BI.UserControls;
    using System;
    using System.Diagnostics;
    using System.Drawing.Imaging;

    public class ExportDocumentService
    {
        // Export printable control to file

        public static bool ExportPrintableControl(IPrintableControl control, string documentName, string format, string path = null)
        {
            // A null control returns false before any dialog is shown.
            if (control == null)
                return false;

            return ShowSaveFileDialog(documentName, format, (fileName) =>
            {
                // The callbacks compare the format code as it was passed, with exact case. A code
                // that matches no case is exported as XLSX.
                switch (format)
                {
                    case "XLS": PrintHelper.ExportToXls(control, fileName); break;
                    // TextExportMode.Value writes cell values rather than display text.
                    case "XLSX": PrintHelper.ExportToXlsx(control, fileName, new XlsxExportOptions(TextExportMode.Value, true, true, true)); break;
                    case "PDF": PrintHelper.ExportToPdf(control, fileName); break;
                    case "CSV": PrintHelper.ExportToCsv(control, fileName); break;
                    case "HTML": PrintHelper.ExportToHtml(control, fileName); break;
                    // TIFF and JPG take their image format and, for JPG, a resolution of 300 from
                    // AttachmentFileDetails. PNG uses the exporter's default image settings.
                    case "TIFF": PrintHelper.ExportToImage(control, fileName, AttachmentFileDetails(format).Options); break;
                    case "JPG": PrintHelper.ExportToImage(control, fileName, AttachmentFileDetails(format).Options); break;
                    case "PNG": PrintHelper.ExportToImage(control, fileName); break;
                    default: PrintHelper.ExportToXlsx(control, fileName, new XlsxExportOptions(TextExportMode.Value, true, true, true)); break;
                }
            }, path);
        }

        public static bool ExportAdhoc(PivotGridControl PTview, string name, string format, string path = null)
        {
            return ShowSaveFileDialog(name, format, (fileName) =>
            {
                switch (format)
                {
                    case "XLS": PTview.ExportToXls(fileName); break;
                    case "XLSX": PTview.ExportToXlsx(fileName, new XlsxExportOptions(TextExportMode.Value, true, true, true)); break;
                    case "PDF":
                        // PDF export switches the pivot grid to automatic layout for the export.
                        // Afterwards it is set to MultiplePagesLayout, whatever its earlier mode
                        // was.
                        PTview.PrintLayoutMode = PrintLayoutMode.Auto;
                        PTview.ExportToPdf(fileName);
                        PTview.PrintLayoutMode = PrintLayoutMode.MultiplePagesLayout;
                        break;
                    case "CSV": PTview.ExportToCsv(fileName); break;
                    case "HTML": PTview.ExportToHtml(fileName); break;
                    case "TIFF": PTview.ExportToImage(fileName, AttachmentFileDetails(format).Options); break;
                    case "JPG": PTview.ExportToImage(fileName, AttachmentFileDetails(format).Options); break;
                    case "PNG": PTview.ExportToImage(fileName); break;
                    default: PTview.ExportToXlsx(fileName, new XlsxExportOptions(TextExportMode.Value, true, true, true)); break;
                }
            }, path);
        }

        public static bool ExportSpreadsheet(SpreadsheetControl spreadsheetItem, string name, string format, string path = null)
        {
            return ShowSaveFileDialog(name, format, (fileName) => 
            {
                // The link is built for every format, although only PDF and the image formats
                // export through it.
                var link = new LegacyPrintableComponentLink(spreadsheetItem.Document);
                var details = AttachmentFileDetails(format);
                // AutoFitPages is 1 for PDF, HTML and image formats and 0 for the rest, so the
                // page-based exports fit the sheet to one page width.
                link.PrintingSystem.PrintingDocument.AutoFitToPagesWidth = details.AutoFitPages;

                switch (format)
                {
                    case "XLS":
                        spreadsheetItem.SaveDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Xls);
                        break;
                    case "XLSX":
                        spreadsheetItem.SaveDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                        break;
                    case "PDF":
                        link.ExportToPdf(fileName);
                        break;
                    case "CSV":
                        // Sets a semicolon as the CSV separator on the control's own options, so
                        // the setting stays in place after the export.
                        spreadsheetItem.Options.Export.Csv.ValueSeparator = ';';
                        spreadsheetItem.SaveDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Csv);
                        break;
                    case "HTML": spreadsheetItem.ExportToHtml(fileName, new HtmlDocumentExporterOptions()); break;
                    case "TIFF":link.ExportToImage(fileName, details.Options); break;
                    case "JPG": link.ExportToImage(fileName, details.Options); break;
                    // Unlike the other exporters, PNG here uses the detail options, which give PNG
                    // at 300 resolution.
                    case "PNG": link.ExportToImage(fileName, details.Options); break;
                    default:
                        spreadsheetItem.SaveDocument(fileName, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                        break;
                }
            }, path);
        }
 
        public static bool ExportReport(XtraReport report, string name, string format, string path = null)
        {
            return ShowSaveFileDialog(name, format, (fileName) =>
            {
                switch (format)
                {
                    case "XLS": report.ExportToXls(fileName); break;
                    case "XLSX": report.ExportToXlsx(fileName); break;
                    case "PDF": report.ExportToPdf(fileName); break;
                    case "CSV": report.ExportToCsv(fileName); break;
                    case "HTML": report.ExportToHtml(fileName); break;
                    case "TIFF": report.ExportToImage(fileName, AttachmentFileDetails(format).Options); break;
                    case "JPG": report.ExportToImage(fileName, AttachmentFileDetails(format).Options); break;
                    case "PNG": report.ExportToImage(fileName); break;
                    default: report.ExportToXlsx(fileName); break;
                }
            }, path);
        }

        // eksport do wskazanego pliku, bez okna (wysyłka powiadomień); bez ścieżki - okno zapisu
        static bool ShowSaveFileDialog(string documentName, string format, Action<string> callback, string path)
        {
            // An empty name also goes to the dialog path, which then returns false at once. So an
            // empty name exports nothing even when a path is given.
            if (path == null || string.IsNullOrEmpty(documentName))
                return ShowSaveFileDialog(documentName, format, callback);

            // With a path, the file is written directly, with no dialog and no open prompt. Any
            // exception from the export passes to the caller.
            callback.Invoke(path);
            return true;
        }

        static bool ShowSaveFileDialog(string documentName, string format, Action<string> callback)
        {
            if (string.IsNullOrEmpty(documentName))
                return false;

            var dialog = new SaveFileDialog()
            {
                FileName = documentName
            };

            // Upper-casing changes only this local copy, so it affects just the dialog filter and
            // not the export callback.
            format = format.ToUpper();

            switch (format)
            {
                case "XLS": dialog.Filter = "Excel(*.xls)|*.xls|Wszystkie pliki (*.*)|*.*"; break;
                case "XLSX": dialog.Filter = "Excel(*.xlsx)|*.xlsx|Wszystkie pliki (*.*)|*.*"; break;
                case "PDF": dialog.Filter = "PDF(*.pdf)|*.pdf|Wszystkie pliki (*.*)|*.*"; break;
                case "CSV": dialog.Filter = "CSV(*.csv)|*.csv|Wszystkie pliki (*.*)|*.*"; break;
                case "HTML": dialog.Filter = "HTML(*.html)|*.html|Wszystkie pliki (*.*)|*.*"; break;
                case "TIFF": dialog.Filter = "TIFF(*.tiff)|*.tiff|Wszystkie pliki (*.*)|*.*"; break;
                case "JPG": dialog.Filter = "JPG(*.jpg)|*.jpg|Wszystkie pliki (*.*)|*.*"; break;
                case "PNG": dialog.Filter = "PNG(*.png)|*.png|Wszystkie pliki (*.*)|*.*"; break;
                default: dialog.Filter = "Excel(*.xlsx)|*.xlsx|Wszystkie pliki (*.*)|*.*"; break;
            }

            // ShowDialog returns a nullable bool, so both false and null count as cancel and
            // nothing is written.
            if (dialog.ShowDialog() != true)
                return false;

            // The open question is asked before the export runs. The saved file is then opened
            // with its associated application through the shell.
            var isOpenExportedFile = QuestionView.Show("Otworzyć plik po zapisaniu?");
            callback.Invoke(dialog.FileName);

            if (isOpenExportedFile == true)
                Process.Start(new ProcessStartInfo(dialog.FileName) { UseShellExecute = true });

            return true;
        }

        public static AttachmentDetails AttachmentFileDetails(string format)
        {
            AttachmentDetails details = new AttachmentDetails();
            // Page fitting is off by default and switched on only for the page-based and image
            // formats below.
            details.AutoFitPages = 0;
            details.Options = new ImageExportOptions();

            switch (format)
            {
                case "CSV": details.MediaType = "text/csv"; details.FileExtension = ".csv"; break;
                case "HTML": details.AutoFitPages = 1; details.MediaType = "text/html"; details.FileExtension = ".html"; break;
                case "PDF": details.AutoFitPages = 1; details.MediaType = "application/pdf"; details.FileExtension = ".pdf"; break;
                case "JPG": details.AutoFitPages = 1; details.Options.Format = ImageFormat.Jpeg; details.Options.Resolution = 300; details.MediaType = "image/jpg"; details.FileExtension = ".jpg"; break;
                case "PNG": details.AutoFitPages = 1; details.Options.Format = ImageFormat.Png; details.Options.Resolution = 300; details.MediaType = "image/png"; details.FileExtension = ".png"; break;
                case "XLS": details.MediaType = "application/vnd.ms-excel"; details.FileExtension = ".xls"; break;
                // TIFF gets no resolution, so it keeps the default from ImageExportOptions.
                case "TIFF": details.AutoFitPages = 1; details.Options.Format = ImageFormat.Tiff; details.MediaType = "image/tiff"; details.FileExtension = ".tiff"; break;
                // The default branch covers XLSX and any unrecognised code.
                default: details.MediaType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"; details.FileExtension = ".xlsx"; break;
            }
            return details;
        }

        /// <summary>
        /// A mutable struct returned by value: changing a returned copy leaves nothing else
        /// affected.
        /// </summary>
        public struct AttachmentDetails
        {
            public string MediaType;
            public string FileExtension;
            public int AutoFitPages;
            public ImageExportOptions Options;
        }
    }
}
