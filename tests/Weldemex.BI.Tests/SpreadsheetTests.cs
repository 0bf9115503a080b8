using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.Sql;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Spreadsheet.ViewModel;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Spreadsheets (002): the status bar, the display mode chosen for a data source, a sheet saved and opened again. </summary>
    [Collection("desktop")]
    public class SpreadsheetTests
    {
        private readonly DesktopDatabase database;

        public SpreadsheetTests(DesktopDatabase database) => this.database = database;

        [Fact]
        public void StatusBarShowsTheFiguresOfTheSelection()
        {
            var viewModel = new MainViewModel(null);

            viewModel.SetStatusBar("A1:B3", new object[] { 1d, 2d, 6d, "tekst", null });
            Assert.Equal(("A1:B3", "Licznik: 4", "Licznik liczb: 3", "Suma: 9", "Średnia: 3", "Min: 1", "Maks: 6"),
                (viewModel.StrefaKomorki, viewModel.CountValue, viewModel.NumericalValuesValue, viewModel.SumValue, viewModel.AverageValue, viewModel.MinValue, viewModel.MaxValue));

            // text only: no figures of numbers
            viewModel.SetStatusBar("C1", new object[] { "tekst" });
            Assert.Equal(("Licznik: 1", null, null, null), (viewModel.CountValue, viewModel.NumericalValuesValue, viewModel.SumValue, viewModel.AverageValue));
        }

        [Fact]
        public void EachObjectOfTheDisplayModeListGivesItsObjectType()
        {
            // the tags of the list lbwd as ChooseDisplayModeView shows them
            var root = new DirectoryInfo(System.AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(root.FullName, "002_WeldemexBISpreadsheet"))) root = root.Parent;
            var view = XDocument.Load(Path.Combine(root.FullName, "002_WeldemexBISpreadsheet/src/Weldemex.BI.Spreadsheet/View/ChooseDisplayModeView.xaml"));
            var list = view.Descendants().Single(x => (string)x.Attribute(XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml")) == "lbwd");

            var viewModel = new ChooseDisplayModeViewModel(null);
            var types = list.Elements().Select(x => { viewModel.SelectObject((string)x.Attribute("Tag")); return viewModel.XLObjectType; });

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
            var spreadsheet = new Weldemex.BI.Data.Model.Spreadsheet { Name = "Sprzedaż roczna", SpreadsheetFile = new SpreadsheetFile { Data = new byte[] { 1, 2, 3 } } };
            spreadsheet.DataSources.Add(new SpreadheetDataSource { ParamData = bound.SetParamData(), DataSourceId = bound.DataSourceId, ObjectName = bound.ObjectName, XLObjectType = bound.XLObjectType, Name = bound.Name });
            using (var db = ApplicationDbContext.GetInstance())
            {
                db.Spreadsheet.Add(spreadsheet);
                db.SaveChanges();
            }
            Assert.Equal("Nazwa jest zajęta.", DataService.CanSaveSheet("Sprzedaż roczna", 0));

            var opened = DataService.GetSpreadsheetWithDataSources(spreadsheet.Id);
            var dataSource = opened.DataSources.Single();
            Assert.Equal(new byte[] { 1, 2, 3 }, opened.SpreadsheetFile.Data);
            Assert.Equal(("Sprzedaż", "PivotTable1", XLObjectType.PivotTable), (dataSource.DataSource.Name, dataSource.ObjectName, dataSource.XLObjectType));
            Assert.NotNull(dataSource.ParamData);
            // the stored parameters are matched to those the data source defines now (here none): "Rok" is dropped
            Assert.Empty(dataSource.Parameters);
        }
    }
}
