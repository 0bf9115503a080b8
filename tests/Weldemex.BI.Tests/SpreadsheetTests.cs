/*
 * Exercises the spreadsheet module without its windows: MainViewModel's status-bar figures, the
 * object type ChooseDisplayModeViewModel picks for each tag of the list in its XAML view, a sheet
 * stored with a bound data source and read back, and a sheet read by the web dashboard's
 * controller and its Stimulsoft adapter. Tests that touch the database first sign in a fresh user
 * with AR_PODGLAD and AR_EDYCJA, then add the sheet straight through ApplicationDbContext. For the
 * web test, Xlsx builds a minimal one-sheet workbook in memory, so the header row and cell values
 * are known exactly.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.Sql;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Stimulsoft.Report.Dictionary;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Spreadsheet.ViewModel;
using Weldemex.Dashboard.Common;
using Weldemex.Dashboard.Controllers;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Spreadsheets (002): the status bar, the display mode chosen for a data source, a sheet saved and opened again, and listed and read by the web dashboard. </summary>
    [Collection("desktop")]
    public class SpreadsheetTests
    {
        private readonly DesktopDatabase database;

        public SpreadsheetTests(DesktopDatabase database) => this.database = database;

        [Fact]
        public void StatusBarShowsTheFiguresOfTheSelection()
        {
            // Only SetStatusBar and the properties it fills are used, so no window is passed.
            var viewModel = new MainViewModel(null);

            // Of five values the null isn't counted (4), the text is counted but isn't a number (3
            // numbers), and 1+2+6 gives sum 9, average 3, min 1, max 6.
            viewModel.SetStatusBar("A1:B3", new object[] { 1d, 2d, 6d, "tekst", null });
            Assert.Equal(("A1:B3", "Licznik: 4", "Licznik liczb: 3", "Suma: 9", "Średnia: 3", "Min: 1", "Maks: 6"),
                (viewModel.StrefaKomorki, viewModel.CountValue, viewModel.NumericalValuesValue, viewModel.SumValue, viewModel.AverageValue, viewModel.MinValue, viewModel.MaxValue));

            // text only: no figures of numbers
            viewModel.SetStatusBar("C1", new object[] { "tekst" });
            // With no numbers the number figures are null while the count still shows 1.
            Assert.Equal(("Licznik: 1", null, null, null), (viewModel.CountValue, viewModel.NumericalValuesValue, viewModel.SumValue, viewModel.AverageValue));
        }

        [Fact]
        public void EachObjectOfTheDisplayModeListGivesItsObjectType()
        {
            // the tags of the list lbwd as ChooseDisplayModeView shows them
            var root = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "002_WeldemexBISpreadsheet"))) root = root.Parent;
            // The XAML is read from the source tree, found by walking up from the test output
            // folder to the spreadsheet project's folder.
            var view = XDocument.Load(Path.Combine(root.FullName, "002_WeldemexBISpreadsheet/src/Weldemex.BI.Spreadsheet/View/ChooseDisplayModeView.xaml"));
            // The list is found by its x:Name in the XAML namespace, not by element type.
            var list = view.Descendants().Single(x => (string)x.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) == "lbwd");

            var viewModel = new ChooseDisplayModeViewModel(null);
            // The Select is lazy: Assert.Equal runs it in document order, and the one view model's
            // XLObjectType is read right after each SelectObject.
            var types = list.Elements().Select(x => { viewModel.SelectObject((string)x.Attribute("Tag")); return viewModel.XLObjectType; });

            // Seven items in order: four tables, a pivot table, a chart, and cells only.
            Assert.Equal(new[] { XLObjectType.Table, XLObjectType.Table, XLObjectType.Table, XLObjectType.Table, XLObjectType.PivotTable, XLObjectType.Chart, XLObjectType.CellsOnly }, types);
        }

        [Fact]
        public void SpreadsheetIsSavedWithItsDataSourcesAndOpenedAgain()
        {
            DesktopDatabase.SignedIn(database.CreateUser("arkusze"), new[] { SymbolType.AR_PODGLAD, SymbolType.AR_EDYCJA });
            var source = DesktopDatabase.NewDataSource("Sprzedaż");

            // as MainViewModel.Save stores a sheet "as": its file and a copy of each data source with its parameters
            var bound = new SpreadheetDataSource { DataSourceId = source.Id, Name = source.Name, ObjectName = "PivotTable1", XLObjectType = XLObjectType.PivotTable,
                Parameters = new List<IParameter> { new QueryParameter { Name = "Rok", Type = typeof(int), Value = 2024 } } };
            // Fully qualified because Spreadsheet alone would name the namespace
            // Weldemex.BI.Spreadsheet here.
            var spreadsheet = new Weldemex.BI.Data.Model.Spreadsheet { Name = "Sprzedaż roczna", SpreadsheetFile = new SpreadsheetFile { Data = new byte[] { 1, 2, 3 } } };
            // Only the serialised ParamData from SetParamData is stored; the copy's Parameters
            // list isn't set.
            spreadsheet.DataSources.Add(new SpreadheetDataSource { ParamData = bound.SetParamData(), DataSourceId = bound.DataSourceId, ObjectName = bound.ObjectName, XLObjectType = bound.XLObjectType, Name = bound.Name });
            using (var db = ApplicationDbContext.GetInstance())
            {
                db.Spreadsheet.Add(spreadsheet);
                db.SaveChanges();
            }
            // With id 0, a new sheet, the taken name is reported as a message.
            Assert.Equal("Nazwa jest zajęta.", DataService.CanSaveSheet("Sprzedaż roczna", 0));

            // Loads the file and each data-source link with its DataSource.
            var opened = DataService.GetSpreadsheetWithDataSources(spreadsheet.Id);
            var dataSource = opened.DataSources.Single();
            Assert.Equal(new byte[] { 1, 2, 3 }, opened.SpreadsheetFile.Data);
            Assert.Equal(("Sprzedaż", "PivotTable1", XLObjectType.PivotTable), (dataSource.DataSource.Name, dataSource.ObjectName, dataSource.XLObjectType));
            // ParamData survives even though the matching below leaves no parameters.
            Assert.NotNull(dataSource.ParamData);
            // the stored parameters are matched to those the data source defines now (here none): "Rok" is dropped
            Assert.Empty(dataSource.Parameters);
        }

        [Fact]
        public async Task SpreadsheetSavedInTheDesktopIsListedAndReadByTheWeb()
        {
            // A new user, so this test's sheet isn't confused with the earlier one.
            DesktopDatabase.SignedIn(database.CreateUser("arkuszeweb"), new[] { SymbolType.AR_PODGLAD, SymbolType.AR_EDYCJA });
            // saved as MainViewModel.Save stores a sheet "as"
            var spreadsheet = new Weldemex.BI.Data.Model.Spreadsheet { Name = "Budżet", SpreadsheetFile = new SpreadsheetFile { Data = Xlsx(("Miasto", "Kwota"), ("Gdańsk", "100")) } };
            // Committed before the web reads it, since the web goes through its own services.
            using (var db = ApplicationDbContext.GetInstance())
            {
                db.Spreadsheet.Add(spreadsheet);
                db.SaveChanges();
            }

            // the web's data-source list and its Stimulsoft connection read it through the view SpreadsheetFiles
            using var scope = database.Web.Services.CreateScope();
            // ActivatorUtilities builds the controller from the web host's scoped services.
            var list = (JsonResult)await ActivatorUtilities.CreateInstance<DataSourceController>(scope.ServiceProvider).GetSpreadsheetsAsync();
            Assert.Contains((List<Weldemex.Dashboard.Models.Dto.Spreadsheet>)list.Value, s => s.Id == spreadsheet.Id && s.Name == "Budżet");
            var dictionary = new StiDictionary();
            // RegData registers the sheet's worksheets as tables named after them, with columns
            // taken from the header row.
            new SpreadsheetDatabase { SpreadsheetId = spreadsheet.Id }.RegData(dictionary, true);
            var table = dictionary.DataStore["Arkusze ELLATRO BI"].Tables["Arkusz1"];
            // Column 1 is the header "Kwota", and row 0 is the first data row, so "Miasto" holds
            // "Gdańsk".
            Assert.Equal(("Kwota", "Gdańsk"), (table.Columns[1].ColumnName, table.Rows[0]["Miasto"]));

            // a title repeated in the header row
            spreadsheet.SpreadsheetFile.Data = Xlsx(("Kwota", "Kwota"), ("100", "200"));
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Only the file entity is updated, and a new dictionary is filled, so the old
                // table can't answer the check.
                db.Update(spreadsheet.SpreadsheetFile);
                db.SaveChanges();
            }
            dictionary = new StiDictionary();
            new SpreadsheetDatabase { SpreadsheetId = spreadsheet.Id }.RegData(dictionary, true);
            // The repeated header gets a "_2" suffix on its second column.
            Assert.Equal("Kwota_2", dictionary.DataStore["Arkusze ELLATRO BI"].Tables["Arkusz1"].Columns[1].ColumnName);
        }

        /// <summary>A one-sheet workbook ("Arkusz1") with inline strings.</summary>
        private static byte[] Xlsx(params (string, string)[] rows)
        {
            using var stream = new MemoryStream();
            // The archive must be disposed before ToArray so its closing records are written,
            // hence the inner block.
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                // Each entry's writer is closed right away, since an archive in Create mode allows
                // only one open entry at a time.
                void Add(string name, string xml) { using var w = new StreamWriter(zip.CreateEntry(name).Open()); w.Write(xml); }
                // Content types, the package's relationship to the workbook, the workbook naming
                // "Arkusz1", and its relationship to sheet1.xml make a minimal readable package.
                Add("[Content_Types].xml", "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/worksheets/sheet1.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/></Types>");
                Add("_rels/.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
                Add("xl/workbook.xml", "<workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"Arkusz1\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>");
                Add("xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                // Tuple i becomes row i+1 with inline-string cells A and B; values are inserted as
                // written, not XML-escaped.
                var cells = string.Concat(rows.Select((r, i) => $"<row r=\"{i + 1}\"><c r=\"A{i + 1}\" t=\"inlineStr\"><is><t>{r.Item1}</t></is></c><c r=\"B{i + 1}\" t=\"inlineStr\"><is><t>{r.Item2}</t></is></c></row>"));
                Add("xl/worksheets/sheet1.xml", $"<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>{cells}</sheetData></worksheet>");
            }
            // Read after the archive is closed, so the bytes form a complete zip.
            return stream.ToArray();
        }
    }
}
