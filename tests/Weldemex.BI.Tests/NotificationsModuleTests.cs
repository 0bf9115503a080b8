/*
 * Tests the desktop notifications module. NotificationsViewModel is used on the shared database to
 * list notifications, switch them on and off, open attachments and answer permission checks.
 * Private methods of NotificationEditViewModel are called by reflection on an instance that is
 * never constructed. Users and notification names carry a per-instance suffix, so rows from other
 * tests and runs on the same database can be told apart.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.XtraScheduler;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Notifications;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary>
    /// The desktop's notifications module (008): the list's jobs through NotificationsViewModel on the shared database, and the
    /// editor's schedule and attachment rules. NotificationEditViewModel's constructor reads WPF resources and images, which don't
    /// load here, so its two pure rules are called on an instance made without it.
    /// </summary>
    [Collection("desktop")]
    public class NotificationsModuleTests
    {
        /// <summary>
        /// The object is made without running any constructor, so every field keeps its default
        /// value; only methods that read nothing but their argument can be called on it.
        /// </summary>
        private static readonly NotificationEditViewModel Editor = (NotificationEditViewModel)RuntimeHelpers.GetUninitializedObject(typeof(NotificationEditViewModel));
        private readonly DesktopDatabase database;
        /// <summary>
        /// Eight hex characters of a new GUID; xUnit creates a new instance for each test, so every
        /// test gets its own suffix.
        /// </summary>
        private readonly string suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

        public NotificationsModuleTests(DesktopDatabase database) => this.database = database;

        /// <summary>
        /// Looks up a private instance method by name and invokes it with one argument, casting the
        /// result to T.
        /// </summary>
        private static T CallEditor<T>(string method, object argument) =>
            (T)typeof(NotificationEditViewModel).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Editor, new[] { argument });

        private string SignedIn(string user, SymbolType permission)
        {
            // The suffix keeps user names unique across tests and runs.
            var id = database.CreateUser(user + suffix);
            DesktopDatabase.SignedIn(id, new[] { permission });
            return id;
        }

        // weekly on Mondays at 8:00, saved by the signed-in user
        private Notification Create(string name)
        {
            using var db = ApplicationDbContext.GetInstance();
            // Weekly on Monday only (index 1 in the Sunday-first string), at eight o'clock.
            var notification = new Notification { Name = name + suffix, Type = NotificationType.WeeklyRepeat, Hour = new TimeSpan(8, 0, 0), DaysOfWeekAsString = "0100000", IsActive = true };
            db.Notifications.Add(notification);
            db.SaveChanges();
            return notification;
        }

        [Fact]
        public void ListHoldsTheNotificationsTheUserMayEditPlannedFromTheirDays()
        {
            var author = SignedIn("autor", SymbolType.PO_EDYCJA);
            Create("Moje");
            SignedIn("inny", SymbolType.PO_EDYCJA);
            // Made by another editor, so the author's list must leave it out.
            Create("Cudze");
            // The author signs in again by id, without creating a new user.
            DesktopDatabase.SignedIn(author, new[] { SymbolType.PO_EDYCJA });

            // The callback is for opening attachments, which this test does not use.
            var viewModel = new NotificationsViewModel(a => { });
            viewModel.Refresh();

            // Filtering by the suffix ignores notifications from other tests; exactly one of this
            // test's two notifications must be listed.
            var mine = Assert.Single(viewModel.NotificationsCollection, x => x.Name.EndsWith(suffix));
            Assert.Equal("Moje" + suffix, mine.Name);
            // The next dispatch is planned for the only chosen day, Monday, at Hour.
            Assert.Equal((DayOfWeek.Monday, new TimeSpan(8, 0, 0)), (mine.NextPlannedDispatch.Value.DayOfWeek, mine.NextPlannedDispatch.Value.TimeOfDay));
        }

        [Fact]
        public void ActivatingAndDeactivatingIsStoredAndSwapsTheButtons()
        {
            SignedIn("przelacza", SymbolType.PO_EDYCJA);
            var id = Create("Przełączane").Id;
            var viewModel = new NotificationsViewModel(a => { });
            viewModel.Refresh();
            viewModel.SelectedNotification = viewModel.NotificationsCollection.Single(x => x.Id == id);
            var changed = new List<string>();
            // The recorded property names show whether the buttons' bindings were told to refresh.
            viewModel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.True(viewModel.CanToggleActivate());
            // The first toggle deactivates the notification, stores that, swaps the visible button
            // and clears the planned dispatch; the second toggle restores all of it.
            viewModel.ToggleActivate();
            Assert.False(DataService.GetCompleteNotification(id).IsActive);
            Assert.True(viewModel.ActivateVisible && !viewModel.DeactivateVisible);
            Assert.Contains(nameof(viewModel.ActivateVisible), changed);
            Assert.Null(viewModel.SelectedNotification.NextPlannedDispatch);

            viewModel.ToggleActivate();
            Assert.True(DataService.GetCompleteNotification(id).IsActive);
            Assert.True(viewModel.DeactivateVisible);
        }

        [Fact]
        public void ViewerMaySendNowButNotChangeAndEditorsChangeOnlyTheirOwn()
        {
            SignedIn("wlasciciel", SymbolType.PO_EDYCJA);
            // The selected notification belongs to the user who is signed in, so every action is
            // allowed.
            var viewModel = new NotificationsViewModel(a => { }) { SelectedNotification = Create("Uprawnienia") };
            Assert.True(viewModel.CanAdd() && viewModel.CanEdit() && viewModel.CanDelete() && viewModel.CanToggleActivate() && viewModel.CanStart());

            SignedIn("podglad", SymbolType.PO_PODGLAD);
            // Only the viewing permission is held, so every changing action is refused, while
            // sending now and opening properties stay allowed.
            Assert.False(viewModel.CanAdd() || viewModel.CanEdit() || viewModel.CanDelete() || viewModel.CanToggleActivate());
            Assert.True(viewModel.CanStart() && viewModel.CanProperties());

            SignedIn("edytor", SymbolType.PO_EDYCJA);
            // Another editor may add notifications but may not edit, delete or share one made by
            // someone else.
            Assert.True(viewModel.CanAdd());
            Assert.False(viewModel.CanEdit() || viewModel.CanDelete() || viewModel.CanShare());
        }

        [Fact]
        public void OpeningAnAttachmentHandsItToTheMainWindow()
        {
            var opened = new List<NotificationAttachment>();
            // The list's open handler is the list's Add, so the test can see every attachment
            // handed over.
            var viewModel = new NotificationsViewModel(opened.Add);
            var attachment = new NotificationAttachment { Type = AttachmentType.Report, DocumentId = 7 };

            viewModel.OpenAttachment(new ObservableCollection<object> { attachment }); // the list's selected items on a double click
            // An empty selection hands nothing over; a single attachment passed directly is handed
            // over just like a selected one.
            viewModel.OpenAttachment(new ObservableCollection<object>());
            viewModel.OpenAttachment(attachment);

            Assert.Equal(new[] { attachment, attachment }, opened);
        }

        [Fact]
        public void EachAttachmentKindOpensItsDocumentList()
        {
            // Each attachment kind maps to the document type of the same kind; a spreadsheet maps
            // to Sheet.
            Assert.Equal(new[] { DocumentType.Analysis, DocumentType.Report, DocumentType.Sheet },
                new[] { AttachmentType.Analysis, AttachmentType.Report, AttachmentType.Spreadsheet }.Select(t => CallEditor<DocumentType>("MapType", t)));
        }

        [Fact]
        public void MonthlyWeekDaysKeepTheirDaysWhenTheEditorReadsAndSavesThem()
        {
            // the editor reads the stored days (index 0 = Sunday) into the recurrence and saves them back through the model
            foreach (var days in new[] { "1000000", "0100000", "0010000", "0001000", "0000100", "0000010", "0000001", "0111110", "1000001", "1111111" })
            {
                // Each string covers single days, mixed sets and all days, so every index is
                // checked in both directions.
                var notification = new Notification { DaysOfWeek = days.Select(x => x == '1').ToArray() };
                // The editor turns the stored days into a WeekDays mask, and the model turns the
                // mask back into days, which must equal the starting string.
                notification.SetMaskByWeekDays(CallEditor<WeekDays>("Mask2WeekDays", notification.DaysOfWeek));
                Assert.Equal(days, string.Concat(notification.DaysOfWeek.Select(x => x ? '1' : '0')));
            }
        }
    }
}
