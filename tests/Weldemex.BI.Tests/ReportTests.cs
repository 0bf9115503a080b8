// 012 under an alias: its namespace Weldemex.BI.Report would hide the model's Report in the other tests.
extern alias report;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.XtraReports.UI;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using report::Weldemex.BI.Report.Model;
using report::Weldemex.BI.Report.View;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary>
    /// Reports (012) on the shared database, behind the licence. EditReportStorage.Save and MainWindowViewModel name WPF types
    /// (InfoView, Window, DocumentGroup) in their own code, so they don't load here; the designer's storage and the rule they rest on do.
    /// </summary>
    [Collection("desktop")]
    public class ReportTests
    {
        /// <summary>
        /// Preview and edit together; signing in with preview alone is how the permission test
        /// takes edit away.
        /// </summary>
        private static readonly SymbolType[] ReportEditor = { SymbolType.RA_PODGLAD, SymbolType.RA_EDYCJA };
        private readonly DesktopDatabase database;

        /// <summary>
        /// The fixture is injected by xUnit for the "desktop" collection; CreateUser and its static
        /// helpers set up users and data sources.
        /// </summary>
        public ReportTests(DesktopDatabase database) => this.database = database;

        // as EditReportStorage.Save makes a new report
        private static string Save(string name, params DataSource[] dataSources) => DataService.AddReport(new Report
        {
            Name = name,
            ReportDataSource = dataSources.Select(x => new ReportDataSource { DataSourceId = x.Id, Name = x.Name }).ToList(),
            ReportData = new ReportData { Data = Encoding.UTF8.GetBytes("<XtraReportsLayoutSerializer />") }
        });

        [Fact]
        public void SavedReportOpensAgainInTheDesigner()
        {
            // Sign in before Save, so the report is added under this user.
            DesktopDatabase.SignedIn(database.CreateUser("projektant"), ReportEditor);
            var dataSource = DesktopDatabase.NewDataSource("Faktury");
            // Save returns the new id as a string; it is parsed for lookups and passed as is as
            // the storage URL.
            var id = Save("Sprzedaż", dataSource);
            var report = DataService.GetReportWithData(int.Parse(id));
            // The storage works on the view model's SelectedReport, here the report just loaded.
            var storage = new EditReportStorage(new ReportDesignerViewModel { SelectedReport = report });

            // Open(null) is expected to hand back the selected report's id as its URL.
            Assert.Equal(id, storage.Open(null));
            Assert.True(storage.IsValidUrl(id));
            // An id of "0" matches no saved report.
            Assert.False(storage.IsValidUrl("0"));
            // GetData is expected to return the layout bytes written by Save unchanged.
            Assert.Equal("<XtraReportsLayoutSerializer />", Encoding.UTF8.GetString(storage.GetData(id)));
            Assert.NotNull(storage.Load(id, null));
            // GetReportWithData loads each link together with its DataSource, so the name can be
            // read.
            Assert.Equal("Faktury", report.ReportDataSource.Single().DataSource.Name);
        }

        [Fact]
        public void ReportIsSavedOnlyByThoseDataPermissionServiceAllows()
        {
            // The same author is signed in again below with preview only.
            var author = database.CreateUser("raportautor");
            DesktopDatabase.SignedIn(author, ReportEditor);
            var report = DataService.GetReportWithData(int.Parse(Save("Koszty")));
            Assert.True(DataPermissionService.CanSave(report));

            DesktopDatabase.SignedIn(database.CreateUser("raportczytelnik"), ReportEditor);
            // Another user with the same symbols may not save a report they didn't write.
            Assert.False(DataPermissionService.CanSave(report));
            DesktopDatabase.SignedIn(author, new[] { SymbolType.RA_PODGLAD });
            // The author without the edit symbol is refused too: both authorship and the symbol
            // are needed.
            Assert.False(DataPermissionService.CanSave(report));
        }

        [Fact]
        public void DesignerStoresAReportAtItsUrlForAUserItIsSharedWithForEditing()
        {
            DesktopDatabase.SignedIn(database.CreateUser("raportwlasciciel"), ReportEditor);
            var id = Save("Marże");
            var editor = database.CreateUser("raportredaktor");
            using (var db = ApplicationDbContext.GetInstance())
            {
                // Both the report's own Edit flag and the user's Edit share are set before the
                // editor signs in.
                db.Report.Find(int.Parse(id)).Edit = true;
                db.Set<ReportUser>().Add(new ReportUser { ReportId = int.Parse(id), UserId = editor, Edit = true });
                db.SaveChanges();
            }
            // Signing in after the share is saved makes the storage act for a user who isn't the
            // owner.
            DesktopDatabase.SignedIn(editor, ReportEditor);
            var storage = new ReportStorage();

            storage.SetData(XtraReport.FromXmlStream(new MemoryStream(Encoding.UTF8.GetBytes("<Podraport />")), true), id);

            // GetData is expected to return exactly the text that was loaded into the report.
            Assert.Equal("<Podraport />", Encoding.UTF8.GetString(storage.GetData(id)));
        }
    }
}
