/*
 * Drives the notification sender end to end: each test writes a notification with a report
 * attachment into the database, calls EmailServices.Program.SendNotifications with a chosen time,
 * and then checks the stored dispatch history, the JSON mail files in the fixture's "mails"
 * folder, or a file written to a folder. The constructor must run first: it writes the sender's
 * ini section (connection string, demo flag, mail host taken from the web host's configuration),
 * signs in an administrator and only then calls Configure. Mails are picked out by subject, and
 * every test uses its own title, so mails left by other tests are never counted.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Xunit;

namespace Weldemex.BI.Tests
{
    /// <summary>
    /// The e-mail sender (005) through its loop (Program.SendNotifications) on the shared database, with its ini pointing at the
    /// fixture's SQLite database and SendGrid stand-in. Report attachments are used: analyses (PivotGridUC) and spreadsheets
    /// (SpreadsheetControl) are WPF controls, which don't run here.
    /// </summary>
    [Collection("desktop")]
    public class SenderTests
    {
        /// <summary>
        /// Midnight of tomorrow, so times built from it lie in the future and the 7:00 and 9:00
        /// calls fall either side of the 8:00 hour whatever time the tests run.
        /// </summary>
        private static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);
        private readonly DesktopDatabase database;
        /// <summary>
        /// A random eight-character suffix keeps this user apart from users made by other tests and
        /// earlier runs of the same shared database.
        /// </summary>
        private readonly string userName = "odbiorca" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public SenderTests(DesktopDatabase database)
        {
            this.database = database;
            var section = EmailServicesConfig.configSection;
            // The same connection string the desktop side uses, so the sender reads the rows these
            // tests write.
            EmailServicesConfig.File.WriteString(section, "ConnectionString", LocalInfo.ConnStrDBMS);
            EmailServicesConfig.File.WriteString(section, "Demo", "true");
            EmailServicesConfig.File.WriteString(section, "SendGridHost", database.Web.Configuration["SendGrid:Host"]);
            // Create adds its report through DataService while this user is signed in, and the
            // user name also serves as a User target in one test.
            DesktopDatabase.SignedIn(database.CreateUser(userName), new[] { SymbolType.AD_ADMIN });
            // Called after the ini values are written, so it picks them up.
            EmailServices.Program.Configure();
        }

        // a daily notification at 8:00 with a PDF of a report, as the notification editor saves it
        private Notification Create(string title, bool sendNow, params (string Name, NotificationTarget.Archetype Type)[] targets)
        {
            // These layout bytes come back unchanged as the PDF content in the assertions below.
            var reportId = int.Parse(DataService.AddReport(new Report { Name = "Sprzedaż " + title, ReportData = new ReportData { Data = Encoding.UTF8.GetBytes("<XtraReportsLayoutSerializer />") } }));
            using var db = ApplicationDbContext.GetInstance();
            // A send-now notification is stored inactive with IsToSendNow set; a scheduled one is
            // active and not flagged.
            var notification = new Notification { Name = title, Title = title, Content = "Raport w załączniku.\nPozdrawiamy", Type = NotificationType.DailyRepeat, Hour = new TimeSpan(8, 0, 0), DaysOfWeekAsString = "1111111", IsActive = !sendNow, IsToSendNow = sendNow };
            notification.Attachments.Add(new NotificationAttachment { DocumentId = reportId, Type = AttachmentType.Report, Format = FormatToSend.PDF });
            foreach (var target in targets)
                notification.Users.Add(target.Name, target.Type);
            db.Notifications.Add(notification);
            db.SaveChanges();
            return notification;
        }

        /// <summary>
        /// Reloads through DataService, so DispatchHistory and IsToSendNow show what the sender
        /// stored, not the object built in Create.
        /// </summary>
        private static Notification Stored(Notification notification) => DataService.GetCompleteNotification(notification.Id);

        /// <summary>
        /// Each file in the folder is parsed as one JSON mail body, and only those with this
        /// subject are kept.
        /// </summary>
        private JsonElement[] Mails(string subject) => Directory.GetFiles(Path.Combine(database.Folder, "mails"))
            .Select(f => JsonDocument.Parse(File.ReadAllText(f)).RootElement).Where(m => m.GetProperty("subject").GetString() == subject).ToArray();

        /// <summary>
        /// Reads the recipients of the first personalization only.
        /// </summary>
        private static string[] To(JsonElement mail) => mail.GetProperty("personalizations")[0].GetProperty("to").EnumerateArray().Select(x => x.GetProperty("email").GetString()).ToArray();

        [Fact]
        public void DueNotificationIsSentAndNotBefore()
        {
            var notification = Create("Dzienny", false, ("kierownik@example.com", NotificationTarget.Archetype.Email));

            // 7:00 is before the 8:00 hour, so nothing may be sent or recorded yet.
            EmailServices.Program.SendNotifications(Tomorrow.AddHours(7));
            Assert.Empty(Stored(notification).DispatchHistory);
            Assert.Empty(Mails("Dzienny"));

            EmailServices.Program.SendNotifications(Tomorrow.AddHours(9));
            var dispatch = Stored(notification).DispatchHistory.Single();
            // The dispatch is stamped with the time passed in, not the clock: confirmed, no error,
            // not a send-now.
            Assert.Equal((Tomorrow.AddHours(9), true, null, false), (dispatch.EventDateTime, dispatch.DispatchConfirmed, dispatch.DispatchError, dispatch.SendNow));
            Assert.Single(Mails("Dzienny"));
        }

        [Fact]
        public void MailReachesSendGridWithTheAttachmentInTheTemplate()
        {
            Create("Miesięczny", true, ("kierownik@example.com", NotificationTarget.Archetype.Email), (userName, NotificationTarget.Archetype.User));

            // A send-now notification doesn't wait for its hour, so the current time is enough.
            EmailServices.Program.SendNotifications(DateTime.Now);

            var mail = Mails("Miesięczny").Single();
            // Recipients come in the order of the targets; the user target is resolved to that
            // user's address.
            Assert.Equal(new[] { "kierownik@example.com", userName + "@example.com" }, To(mail));
            Assert.Equal("ellatro-bi@localhost", mail.GetProperty("from").GetProperty("email").GetString());
            var html = mail.GetProperty("content").EnumerateArray().Single(c => c.GetProperty("type").GetString() == "text/html").GetProperty("value").GetString();
            // The newline in Content is expected as two line breaks in the HTML.
            Assert.Contains("Raport w załączniku.<br/><br/>Pozdrawiamy", html);
            Assert.Contains("src=\"cid:logo\"", html);
            var attachments = mail.GetProperty("attachments").EnumerateArray().ToDictionary(a => a.GetProperty("filename").GetString());
            Assert.Equal("application/pdf", attachments["Sprzedaż Miesięczny.pdf"].GetProperty("type").GetString());
            Assert.Equal("<XtraReportsLayoutSerializer />", Encoding.UTF8.GetString(Convert.FromBase64String(attachments["Sprzedaż Miesięczny.pdf"].GetProperty("content").GetString())));
            // The logo travels as an inline attachment whose content id matches the cid in the
            // template.
            Assert.Equal(("inline", "logo"), (attachments["logo.png"].GetProperty("disposition").GetString(), attachments["logo.png"].GetProperty("content_id").GetString()));
        }

        [Fact]
        public void NetworkFolderTargetGetsTheFile()
        {
            var share = Directory.CreateDirectory(Path.Combine(database.Folder, "udział")).FullName;
            Create("Do folderu", true, (share, NotificationTarget.Archetype.Lockation));

            EmailServices.Program.SendNotifications(DateTime.Now);

            // The file is named after the report with a .pdf extension, and no mail goes out for a
            // folder target.
            Assert.Equal("<XtraReportsLayoutSerializer />", File.ReadAllText(Path.Combine(share, "Sprzedaż Do folderu.pdf")));
            Assert.Empty(Mails("Do folderu"));
        }

        [Fact]
        public void SendNowIsRecordedAndClearedSoItGoesOnce()
        {
            var notification = Create("Teraz", true, ("kierownik@example.com", NotificationTarget.Archetype.Email));

            EmailServices.Program.SendNotifications(DateTime.Now);
            // The second call finds the flag already cleared, so there is still one dispatch and
            // one mail.
            EmailServices.Program.SendNotifications(DateTime.Now);

            var stored = Stored(notification);
            Assert.False(stored.IsToSendNow);
            var dispatch = stored.DispatchHistory.Single();
            Assert.True(dispatch.SendNow && dispatch.DispatchConfirmed);
            Assert.Single(Mails("Teraz"));
        }

        [Fact]
        public void InvalidAddressIsSkippedAndTheOthersGetTheMail()
        {
            // The first address has no @ or domain; the test expects it to be skipped while the
            // other still gets the mail and the dispatch is confirmed.
            var notification = Create("Błędny adres", true, ("kierownik(at)example", NotificationTarget.Archetype.Email), ("ksiegowa@example.com", NotificationTarget.Archetype.Email));

            EmailServices.Program.SendNotifications(DateTime.Now);

            Assert.Equal(new[] { "ksiegowa@example.com" }, To(Mails("Błędny adres").Single()));
            Assert.True(Stored(notification).DispatchHistory.Single().DispatchConfirmed);
        }
    }
}
