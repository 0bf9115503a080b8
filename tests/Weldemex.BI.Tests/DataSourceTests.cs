/*
 * Tests the desktop's data-source handling against the shared test database. The first test lists
 * a source with its analyses, copies it under a new name, and hides it from another user until it
 * is shared. The other two tests convert data in memory: one carries spreadsheet parameters
 * through their stored form, and one turns JSON items into table rows. DesktopDatabase.SignedIn
 * replaces static session state, so each assertion depends on the sign-in made most recently
 * before it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using DevExpress.Data;
using DevExpress.DataAccess.Sql;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Data sources listed, copied and shared (DataService as the source list uses it, ShareDataSourceViewModel). </summary>
    [Collection("desktop")]
    public class DataSourceTests
    {
        /// <summary>
        /// Every sign-in in this class grants these same two permissions, so only the user changes
        /// between steps, never the rights.
        /// </summary>
        private static readonly SymbolType[] Editor = { SymbolType.AN_EDYCJA, SymbolType.ZD_DEFINICJA };
        private readonly DesktopDatabase database;

        public DataSourceTests(DesktopDatabase database) => this.database = database;

        [Fact]
        public void DataSourceIsListedWithItsAnalysesCopiedAndSharedWithAUser()
        {
            var author = database.CreateUser("zrodla");
            var other = database.CreateUser("zrodla2");
            DesktopDatabase.SignedIn(author, Editor);
            var dataSource = DesktopDatabase.NewDataSource("Magazyn");
            // The analysis is saved while the author is signed in and points at the new source, so
            // the source's analysis list should hold exactly this one entry.
            DataService.SaveAnalysis(new Analysis { DataSourceId = dataSource.Id }, "Stany", new byte[0]);

            Assert.Equal("Stany", DataService.GetAnalysisWithoutData(DataService.GetDataSources().Single(x => x.Id == dataSource.Id)).Single().Name);

            // "save as" keeps the source and adds a copy under the new name
            DataService.CopyDataSource(dataSource.Id, "Magazyn 2");
            // Filtering by the prefix keeps sources made by other tests on the shared database out
            // of the comparison, and ordering makes the check independent of list order.
            Assert.Equal(new[] { "Magazyn", "Magazyn 2" }, DataService.GetDataSources().Select(x => x.Name).Where(x => x.StartsWith("Magazyn")).OrderBy(x => x));
            // The copy's name now counts as taken for a new source (id 0), so the check returns
            // this message.
            Assert.Equal("Nazwa jest zajęta.", DataService.CanSaveApplicationDataSource("Magazyn 2", 0));

            DesktopDatabase.SignedIn(other, Editor);
            // The other user has no share yet, so the author's source is left out of their list.
            Assert.DoesNotContain(DataService.GetDataSources(), x => x.Id == dataSource.Id);

            DesktopDatabase.SignedIn(author, Editor);
            // The view model is built while the author is signed in; granting only preview to the
            // other user is enough to make the source appear in that user's list.
            var share = new ShareDataSourceViewModel(dataSource, null);
            share.Users.Single(x => x.Id == other).Preview = true;
            share.Save();

            DesktopDatabase.SignedIn(other, Editor);
            Assert.Contains(DataService.GetDataSources(), x => x.Id == dataSource.Id);
        }

        [Fact]
        public void ParametersOfASpreadsheetsDataSourceAreKeptInItsParamData()
        {
            var source = new SpreadheetDataSource { Parameters = new List<IParameter> { new QueryParameter { Name = "Rok", Type = typeof(int), Value = 2024 } } };

            // Only ParamData is carried over, so this passes only if SetParamData writes the name,
            // type and value in a form that Parameters reads back.
            var stored = new SpreadheetDataSource { ParamData = source.SetParamData() };

            var parameter = stored.Parameters.Single();
            Assert.Equal(("Rok", typeof(int), (object)2024), (parameter.Name, parameter.Type, parameter.Value));
        }

        [Fact]
        public void JsonItemsWithANullableValueBecomeRowsWithTheValueOrAnEmptyCell()
        {
            var json = new DevExpress.DataAccess.Json.JsonDataSource { new JsonItem { Kwota = 5 }, new JsonItem() };

            // The nullable property becomes the column; the item without a value still gives a
            // row, and that row holds DBNull.Value in the cell.
            var table = json.GetDataTable(null, null);

            Assert.Equal(new object[] { 5, DBNull.Value }, table.Rows.Cast<DataRow>().Select(x => x["Kwota"]));
        }

        private class JsonItem
        {
            public int? Kwota { get; set; }
        }
    }
}
