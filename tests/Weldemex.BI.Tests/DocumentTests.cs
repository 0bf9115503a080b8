/*
 * Tests document storage on the shared database through the desktop's services, presenters and
 * view models. It covers analyses being saved, renamed, pinned and deleted, who may list and save
 * them, and descriptions kept per document type. It also covers catalog trees, sharing with teams
 * and users, and per-user settings. Each test creates its own users and analyses and signs in with
 * DesktopDatabase.SignedIn. Because the database is shared between tests, assertions look up the
 * rows they made by id instead of counting everything that is listed.
 */
using System;
using System.Linq;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Presenters;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Data.ViewModel;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Documents, catalogs, sharing and user settings on the shared database, behind the licence (session state as a sign-in answer sets it). </summary>
    [Collection("desktop")]
    public class DocumentTests
    {
        /// <summary>
        /// Both preview and edit rights for analyses, which the listing and saving paths check.
        /// </summary>
        private static readonly SymbolType[] AnalysisEditor = { SymbolType.AN_PODGLAD, SymbolType.AN_EDYCJA };
        private readonly DesktopDatabase database;

        public DocumentTests(DesktopDatabase database) => this.database = database;

        private static Analysis NewAnalysis(string name)
        {
            // Each analysis gets its own new data source, named after it, so that it has a valid
            // DataSourceId.
            var analysis = new Analysis { DataSourceId = DesktopDatabase.NewDataSource("Źródło " + name).Id };
            DataService.SaveAnalysis(analysis, name, new byte[] { 1, 2, 3 });
            return analysis;
        }

        [Fact]
        public void AnalysisIsSavedListedRenamedPinnedAndDeleted()
        {
            var author = database.CreateUser("analityk");
            DesktopDatabase.SignedIn(author, AnalysisEditor);

            var analysis = NewAnalysis("Sprzedaż");
            // The author id is taken from the session that was active at save time.
            Assert.Equal(author, DataService.GetAnalysisWithData(analysis.Id).AuthorId);
            Assert.Contains(DataService.GetAnalysisWithoutData(), x => x.Id == analysis.Id);

            (int, string) renamed = default;
            // The rename is observed through the static event; the handler records the id and new
            // name it is given.
            DataService.ChangeAnalysisName += (id, name) => renamed = (id, name);
            DataService.ChangeNameAnalysis(analysis.Id, "Sprzedaż 2024");
            Assert.Equal((analysis.Id, "Sprzedaż 2024"), renamed);

            analysis.Name = "Sprzedaż 2024";
            // Saving again with new bytes replaces the stored data instead of adding a second row.
            DataService.SaveAnalysis(analysis, "Sprzedaż 2024", new byte[] { 9 });
            Assert.Equal(new byte[] { 9 }, DataService.GetAnalysisWithData(analysis.Id).AnalysisData.Data);

            // pinned to the menu as OpenDocumentViewModel.Pin does; the menu asks under its own name of the type
            using (var db = ApplicationDbContext.GetInstance())
            {
                // The pin row is written directly for the signed-in author, so IsPinned and the
                // menu list read it back from the database.
                db.UserMenu.Add(new UserMenuElement { ElementId = analysis.Id, Type = DocumentType.Analysis, UserId = author });
                db.SaveChanges();
            }
            Assert.True(DataService.IsPinned(analysis.Id, DocumentType.Analysis));
            Assert.Equal("Sprzedaż 2024", DataService.GetCurentUserUserMenuElements(DocumentType.ADHOC).Single().Name);

            // Deleting the analysis also removes its menu element, so the author's menu list is
            // empty afterwards.
            DataService.DeleteAnalysis(analysis.Id);
            Assert.Null(DataService.GetAnalysisWithoutData(analysis.Id));
            Assert.Empty(DataService.GetCurentUserUserMenuElements(DocumentType.Analysis));
        }

        [Fact]
        public void AnalysesAreListedAndSavedOnlyAsPermissionsAndSharingAllow()
        {
            var author = database.CreateUser("autor");
            var other = database.CreateUser("inny");
            var team = database.CreateTeam("Kontroling");
            DesktopDatabase.SignedIn(author, AnalysisEditor);
            var analysis = NewAnalysis("Koszty");

            DesktopDatabase.SignedIn(other, AnalysisEditor);
            // Without a share the other user can neither list the analysis nor save it, even with
            // both analysis permissions.
            Assert.DoesNotContain(DataService.GetAnalysisWithoutData(), x => x.Id == analysis.Id);
            Assert.False(DataPermissionService.CanSave(DataService.GetAnalysisWithData(analysis.Id)));

            // shared with the other user's team for editing
            using (var db = ApplicationDbContext.GetInstance())
            {
                // The share goes to the team, not to the user, so access depends on the team list
                // passed at sign-in.
                db.Set<AnalysisTeam>().Add(new AnalysisTeam { AnalysisId = analysis.Id, TeamId = team, Edit = true });
                db.SaveChanges();
            }
            // Passing the team id puts it into DataPermissionService.Teams, which is where the
            // team share takes effect.
            DesktopDatabase.SignedIn(other, AnalysisEditor, team);
            Assert.Contains(DataService.GetAnalysisWithoutData(), x => x.Id == analysis.Id);
            Assert.True(DataPermissionService.CanSave(DataService.GetAnalysisWithData(analysis.Id)));
            Assert.True(PermissionService.CanOpen(analysis, DocumentType.Analysis));

            // without the analyses' permissions nothing is listed or saved; an administrator sees every analysis
            DesktopDatabase.SignedIn(other, new[] { SymbolType.AR_PODGLAD }, team);
            Assert.Empty(DataService.GetAnalysisWithoutData());
            // Even a new, unsaved analysis cannot be saved without the analysis permissions.
            Assert.False(DataPermissionService.CanSave(new Analysis()));
            Assert.False(PermissionService.CanOpen(analysis, DocumentType.Analysis));
            // The administrator is signed in without teams, so the analysis is listed through the
            // permission alone, not through the share.
            DesktopDatabase.SignedIn(other, new[] { SymbolType.AD_ADMIN });
            Assert.Contains(DataService.GetAnalysisWithoutData(), x => x.Id == analysis.Id);
        }

        [Fact]
        public void DescriptionOfAReportsPropertiesDoesNotTouchTheAnalysisWithTheSameId()
        {
            DesktopDatabase.SignedIn(database.CreateUser("opis"), AnalysisEditor);
            var analysis = NewAnalysis("Opisana");
            DataService.SetAnalysisDescription(analysis.Id, "analiza");

            // The report reuses the analysis's id, so the description must be saved according to
            // the given DocumentType and not by id alone.
            var properties = new ReportPropertyViewModel(new Report { Id = analysis.Id, Name = "Raport" }, "", DocumentType.Report);
            properties.History.Description = "raport";
            properties.SaveDescription();
            Assert.Equal("analiza", DataService.GetAnalysisWithoutData(analysis.Id).Description);

            properties = new ReportPropertyViewModel(analysis, "", DocumentType.Analysis);
            properties.History.Description = "nowy opis";
            properties.SaveDescription();
            Assert.Equal("nowy opis", DataService.GetAnalysisWithoutData(analysis.Id).Description);
        }

        [Fact]
        public void CatalogTreeIsBuiltMovedAndDeleted()
        {
            DesktopDatabase.SignedIn(database.CreateUser("katalogi"), AnalysisEditor);
            var analysis = NewAnalysis("Skatalogowana");
            var root = new Catalog { Type = DocumentType.Report };
            // UpdateGroup saves the catalog under the given name and fills in its Id, which the
            // child then uses as its ParentId.
            new EditNamePOWPresenter(root).UpdateGroup("Finanse", "");
            var child = new Catalog { ParentId = root.Id, Type = DocumentType.Report };
            new EditNamePOWPresenter(child).UpdateGroup("Budżet", "");
            var other = new Catalog { Type = DocumentType.Report };
            new EditNamePOWPresenter(other).UpdateGroup("Sprzedaż", "");

            var tree = new GroupTreePresenter(false, DocumentType.Report);
            // The first entry is the all-items entry; the three catalogs follow sorted by name,
            // whatever their nesting.
            Assert.Equal(new[] { "WSZYSTKIE", "Budżet", "Finanse", "Sprzedaż" }, tree.groupListOC.Select(x => x.Name));
            tree.AddReportToGroup(analysis.Id, child, null, false);
            Assert.Equal(analysis.Id, CatalogService.GetCatalogItems(child.Id).Single().ElementId);

            // The child is moved under the other root before the first root is deleted, so
            // deleting that root leaves the child in place.
            child.ParentId = other.Id;
            tree.MoveGroup(child);
            tree.DeleteCatalog(root);
            tree.RefreshList();
            // Skip(1) passes over the all-items entry; Finanse is gone while Budżet survives under
            // its new parent.
            Assert.Equal(new[] { "Budżet", "Sprzedaż" }, tree.groupListOC.Skip(1).Select(x => x.Name));

            // Deleting the other root takes the child with it, along with the analysis filed in
            // the child.
            tree.DeleteCatalog(other);
            tree.RefreshList();
            // Only the all-items entry remains.
            Assert.Single(tree.groupListOC);
            Assert.Empty(CatalogService.GetCatalogItems(child.Id));
        }

        [Fact]
        public void SharingADocumentWithATeamAndAUserWritesTheirRows()
        {
            var author = database.CreateUser("udostepniajacy");
            var reader = database.CreateUser("czytelnik");
            var team = database.CreateTeam("Zarząd");
            DesktopDatabase.SignedIn(author, AnalysisEditor);
            var analysis = NewAnalysis("Udostępniana");

            var closed = false;
            // The callback is how the view model closes its window; Save is expected to call it.
            var share = new ShareViewModel(DocumentType.Analysis, analysis.Id, () => closed = true);
            // The signed-in author is not offered as a share target.
            Assert.DoesNotContain(share.Users, x => x.Id == author);
            share.Teams.Single(x => x.Id == team).Edit = true;
            share.Users.Single(x => x.Id == reader).Preview = true;
            share.Save();

            Assert.True(closed);
            var saved = DataService.GetAnalysisWithData(analysis.Id);
            // Edit on the loaded analysis is true because the signed-in author may edit it.
            Assert.True(saved.Edit);
            Assert.Equal((team, true), saved.Teams.Select(x => (x.TeamId, x.Edit)).Single());
            // Preview alone is stored as a user row with Edit set to false.
            Assert.Equal((reader, false), saved.Users.Select(x => (x.UserId, x.Edit)).Single());
            // On reopening, a team with edit rights is also shown with preview checked.
            Assert.True(new ShareViewModel(DocumentType.Analysis, analysis.Id, null).Teams.Single(x => x.Id == team).Preview);
        }

        [Fact]
        public void UserSettingsAreKeptPerUser()
        {
            DesktopDatabase.SignedIn(database.CreateUser("ustawienia"), AnalysisEditor);
            // A new user starts with sorting turned off.
            Assert.False(UserSettingsService.GetSortUsersUserSettings());
            UserSettingsService.SetSortUsersUserSettings(true);
            UserSettingsService.SetActiveModel(false);
            Assert.True(UserSettingsService.GetSortUsersUserSettings());
            Assert.False(UserSettingsService.GetActiveModel());

            DesktopDatabase.SignedIn(database.CreateUser("ustawienia2"), AnalysisEditor);
            // The second user does not see the first user's setting, so settings are stored per
            // user id.
            Assert.False(UserSettingsService.GetSortUsersUserSettings());
        }
    }
}
