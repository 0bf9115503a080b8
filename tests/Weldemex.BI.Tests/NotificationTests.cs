/*
 * Tests when a notification is due and how it is stored. A table of cases runs ShouldBeSent in
 * memory on notifications built by one helper, each checked at a chosen moment. Another test
 * writes a notification with its attachment and targets to the shared database, then reads it back
 * through DataService. It checks how stored values are read back, when the next dispatch is
 * planned, and that deleting the attached analysis removes the attachment.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary> Notification storage and its schedule (ShouldBeSent, NextPlannedDispatch). </summary>
    [Collection("desktop")]
    public class NotificationTests
    {
        private readonly DesktopDatabase database;

        public NotificationTests(DesktopDatabase database) => this.database = database;

        // Created on Monday 2024-01-01 at 7:00, sent at 8:00.
        private static Notification Scheduled(NotificationType type, short delay = 1, short periodNr = 0, string days = "1111111", DateTime? sent = null)
        {
            // Date is the day of the one-off cases; DaysOfWeek is built from the string, with
            // index 0 read as Sunday (the Wednesday row leaves out index 3).
            var notification = new Notification
            {
                Type = type, Hour = new TimeSpan(8, 0, 0), DelayBetweenPeriods = delay, PeriodNr = periodNr, Date = new DateTime(2024, 1, 5),
                IsActive = true, CreateDate = new DateTime(2024, 1, 1, 7, 0, 0), ModificationDate = new DateTime(2024, 1, 1, 7, 0, 0),
                DaysOfWeek = days.Select(x => x == '1').ToArray(),
                DispatchHistory = new ObservableCollection<DispatchHistory>()
            };
            // A confirmed dispatch entry marks the notification as already sent at that moment.
            if (sent != null)
                notification.DispatchHistory.Add(new DispatchHistory { EventDateTime = sent.Value, DispatchConfirmed = true });
            return notification;
        }

        /// <summary>
        /// Each row gives a description, the notification, the moment to test and the expected
        /// result. In the every-second-week row, the notification was last sent on the Monday it
        /// was created, and the moment tested is the next Monday. That is only one week later, so
        /// it is not due. The monthly rows set PeriodNr to a day of the month (15), or to -1 and -9
        /// for the first and last chosen weekday of the month.
        /// </summary>
        public static TheoryData<string, Notification, DateTime, bool> Schedules => new TheoryData<string, Notification, DateTime, bool>
        {
            { "once on its date", Scheduled(NotificationType.Once), new DateTime(2024, 1, 5, 9, 0, 0), true },
            { "once before its date", Scheduled(NotificationType.Once), new DateTime(2024, 1, 4, 9, 0, 0), false },
            { "once already sent", Scheduled(NotificationType.Once, sent: new DateTime(2024, 1, 5, 8, 0, 0)), new DateTime(2024, 1, 6, 9, 0, 0), false },
            { "daily after the hour", Scheduled(NotificationType.DailyRepeat), new DateTime(2024, 1, 3, 9, 0, 0), true },
            { "daily before the hour", Scheduled(NotificationType.Daily), new DateTime(2024, 1, 3, 7, 0, 0), false },
            { "daily on a day left out (Wednesday)", Scheduled(NotificationType.Daily, days: "1110111"), new DateTime(2024, 1, 3, 9, 0, 0), false },
            { "daily already sent today", Scheduled(NotificationType.Daily, sent: new DateTime(2024, 1, 3, 8, 0, 0)), new DateTime(2024, 1, 3, 9, 0, 0), false },
            { "weekly in the week it was sent", Scheduled(NotificationType.WeeklyRepeat, sent: new DateTime(2024, 1, 1, 8, 0, 0)), new DateTime(2024, 1, 3, 9, 0, 0), false },
            { "weekly in the next week", Scheduled(NotificationType.Weekly, sent: new DateTime(2024, 1, 1, 8, 0, 0)), new DateTime(2024, 1, 8, 9, 0, 0), true },
            { "every second week, next week", Scheduled(NotificationType.Weekly, delay: 2, sent: new DateTime(2024, 1, 1, 8, 0, 0)), new DateTime(2024, 1, 8, 9, 0, 0), false },
            { "monthly on its day", Scheduled(NotificationType.MonthlyRepeat, periodNr: 15), new DateTime(2024, 1, 15, 9, 0, 0), true },
            { "monthly on another day", Scheduled(NotificationType.Monthly, periodNr: 15), new DateTime(2024, 1, 16, 9, 0, 0), false },
            { "every second month, first month", Scheduled(NotificationType.Monthly, delay: 2, periodNr: 15), new DateTime(2024, 1, 15, 9, 0, 0), false },
            { "every second month, second month", Scheduled(NotificationType.Monthly, delay: 2, periodNr: 15), new DateTime(2024, 2, 15, 9, 0, 0), true },
            { "first Monday of the month", Scheduled(NotificationType.MonthlyRecurrence, periodNr: -1, days: "0100000"), new DateTime(2024, 1, 1, 9, 0, 0), true },
            { "second Monday, not the first", Scheduled(NotificationType.Monthly, periodNr: -1, days: "0100000"), new DateTime(2024, 1, 8, 9, 0, 0), false },
            { "last Monday of the month", Scheduled(NotificationType.Monthly, periodNr: -9, days: "0100000"), new DateTime(2024, 1, 29, 9, 0, 0), true },
        };

        [Theory]
        [MemberData(nameof(Schedules))]
        public void NotificationIsDueAsItsScheduleSays(string schedule, Notification notification, DateTime now, bool due)
        {
            // The description is passed as the failure message, so a failing row names itself.
            Assert.True(due == notification.ShouldBeSent(now), schedule);
        }

        [Fact]
        public void NotificationIsStoredWithItsAttachmentTargetsAndScheduleAndPlannedFromIt()
        {
            // The administrator permission lets DataService read every notification, whoever made
            // it.
            DesktopDatabase.SignedIn(database.CreateUser("powiadomienia"), new[] { SymbolType.AD_ADMIN });
            int analysisId;
            using (var db = ApplicationDbContext.GetInstance())
            {
                var dataSource = DesktopDatabase.NewDataSource("Źródło powiadomienia");
                var analysis = new Analysis { Name = "Raport dzienny", DataSourceId = dataSource.Id, AnalysisData = new AnalysisData() };
                db.Analysis.Add(analysis);
                // The notification is saved first so that it exists before attachments and targets
                // are added and saved again.
                var notification = new Notification { Name = "Codzienne", Type = NotificationType.DailyRepeat, Hour = new TimeSpan(6, 30, 0), DaysOfWeekAsString = "1111111", IsActive = true };
                db.Notifications.Add(notification);
                db.SaveChanges();
                analysisId = analysis.Id;
                // The attachment is stored as ADHOC and Plain; the assertions below expect it to
                // be read back as Analysis and Table, named after the analysis.
                notification.Attachments.Add(new NotificationAttachment { DocumentId = analysis.Id, Type = AttachmentType.ADHOC, TypeAnalysis = AttachmentTypeAnalysis.Plain, Format = FormatToSend.PDF });
                // A target stored as Lockation is expected to come back as Net.
                notification.Users.Add("\\\\serwer\\raporty", NotificationTarget.Archetype.Lockation);
                notification.Users.Add("kierownik@example.com", NotificationTarget.Archetype.Email);
                db.SaveChanges();
            }

            var stored = DataService.CompleteNotifications().Single(x => x.Name == "Codzienne");
            // The repeating daily type is read back under the plain daily name.
            Assert.Equal("Daily", stored.TypeAsString);
            var attachment = stored.Attachments.Single();
            Assert.Equal((AttachmentType.Analysis, AttachmentTypeAnalysis.Table, "Raport dzienny"), (attachment.Type, attachment.TypeAnalysis.Value, attachment.Name));
            var targets = DataService.CompleteNotificationToEdit(stored.Id).Users;
            Assert.True(targets.Contains("\\\\serwer\\raporty", NotificationTarget.Archetype.Net));
            Assert.True(targets.Contains("kierownik@example.com", NotificationTarget.Archetype.Email));

            // The next dispatch takes its time of day from Hour and falls within a day from now,
            // because every weekday is selected.
            var planned = stored.NextPlannedDispatch.Value;
            Assert.Equal(new TimeSpan(6, 30, 0), planned.TimeOfDay);
            Assert.InRange(planned, DateTime.Now, DateTime.Now.AddDays(1));
            // Only the flag changes here, not the database; an inactive notification has no
            // planned dispatch.
            stored.IsActive = false;
            Assert.Null(stored.NextPlannedDispatch);

            DataService.DeleteAnalysis(analysisId);
            // Deleting the analysis also removes the notification's attachment that pointed at it.
            Assert.Empty(DataService.GetCompleteNotification(stored.Id).Attachments);
        }
    }
}
