/*
 * Notification sender that runs as an endless console loop. Main logs process details, applies
 * settings and, outside demo mode, waits on the database with CzekajNaSerwer; it then runs a
 * sending pass and sleeps for LoopDelay, repeatedly. A pass takes notifications flagged to send
 * now, or active ones whose ShouldBeSent accepts the moment. Each notification's attachments are
 * exported to temporary files, copied to network folders and mailed, and the outcome is stored as
 * a dispatch history entry. A failed pass is logged and the loop continues.
 */
using DevExpress.Xpf.Spreadsheet;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Adhoc.UserControls;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;

namespace Weldemex.BI.EmailServices
{
    /// <summary>
    /// Usługa wysyłki powiadomień: co MainLoopSleep ms wysyła powiadomienia, których czas nadszedł, oraz te oznaczone "wyślij teraz"
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Exports create WPF controls such as the pivot grid and spreadsheet control, and WPF
        /// requires a single-threaded apartment thread.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Log.WriteLine(Tool.GetProcessDetails());
            if (Environment.UserInteractive) // uruchomiony ręcznie, nie przez harmonogram
                Tool.UseConsole();

            Configure();
            if (!LocalInfo.Demo)
                new DB(EmailServicesConfig.ConnectionString).CzekajNaSerwer();

            while (true)
            {
                try
                {
                    // The time is read once per pass and used for every notification in it, both
                    // for the schedule check and for the history entry.
                    SendNotifications(DateTime.Now);
                }
                catch (Exception ex)
                {
                    Log.WriteLine("Błąd pętli wysyłki powiadomień", ex);
                }
                Thread.Sleep(EmailServicesConfig.LoopDelay);
            }
        }

        /// <summary>
        /// Baza powiadomień z pliku ustawień; usługa widzi wszystkie powiadomienia
        /// </summary>
        public static void Configure()
        {
            // This must run before any data access: SetConnStrDBMS supplies LocalInfo.ConnStrDBMS,
            // which SQLiteApplicationDbContext uses when unconfigured.
            LocalInfo.Demo = EmailServicesConfig.Demo;
            LocalInfo.SetConnStrDBMS(EmailServicesConfig.ConnectionString);
            PermissionService.SetIsAdmin();
        }

        /// <summary>
        /// Jeden obieg pętli: powiadomienia "wyślij teraz" oraz aktywne, które powinny być wysłane
        /// </summary>
        public static void SendNotifications(DateTime now)
        {
            // A send-now notification goes out even when inactive. Notifications are sent one
            // after another on this thread, so a slow export delays the rest of the pass.
            foreach (var notification in DataService.CompleteNotifications().Where(n => n.IsToSendNow || (n.IsActive && n.ShouldBeSent(now))))
                Send(notification, now);
        }

        private static void Send(Notification notification, DateTime now)
        {
            Log.WriteLine($"Wysyłka powiadomienia \"{notification.Name}\" (Id = {notification.Id})");
            // Each send gets a fresh temporary folder, which the finally block deletes with its
            // files whatever the outcome.
            var folder = Directory.CreateTempSubdirectory("ELLATRO_BI_Mail").FullName;
            var errors = new List<string>();
            bool delivered = false;
            try
            {
                // All attachments are exported before any delivery. One export error skips every
                // target of this notification and is recorded by the catch below.
                var files = notification.Attachments.Select(a => MakeAttachment(a, folder)).ToList();
                // A Net target names a folder that receives a copy of every file, overwriting
                // files of the same name. Each folder is tried on its own, so one failing folder
                // does not stop the others.
                foreach (var target in notification.Users.Where(t => t.Type == NotificationTarget.Archetype.Net))
                    delivered |= Deliver(errors, target.Name, () => files.ForEach(f => File.Copy(f.Path, Path.Combine(target.Name, Path.GetFileName(f.Path)), true)));

                // All mail recipients share one message, and with no valid address no mail is
                // sent.
                var addresses = Addresses(notification.Users);
                if (addresses.Count > 0)
                    delivered |= Deliver(errors, string.Join(", ", addresses), () => Mail(notification, addresses, files));
            }
            catch (Exception ex)
            {
                Log.WriteLine($"Nie utworzono załączników powiadomienia \"{notification.Name}\"", ex);
                errors.Add(ex.Message);
            }
            finally
            {
                // Mail disposes its MailMessage and with it the attachments, so the files are no
                // longer open when the folder is deleted.
                Directory.Delete(folder, true);
            }

            using (var db = ApplicationDbContext.GetInstance())
            {
                // The stored row is reloaded with its history in a fresh context; First throws if
                // the notification no longer exists.
                var stored = db.Notifications.Include(n => n.DispatchHistory).First(n => n.Id == notification.Id);
                // DispatchConfirmed is true when at least one target succeeded or nothing failed.
                // A failed folder copy with a successful mail stores true along with the folder
                // error. An export failure stores false with its message. A notification with no
                // targets stores true and no error.
                stored.DispatchHistory.Add(new DispatchHistory { EventDateTime = now, SendNow = notification.IsToSendNow, DispatchConfirmed = delivered || errors.Count == 0, DispatchError = errors.Count == 0 ? null : string.Join("\n", errors) });
                // Clearing the flag stops the next pass from sending this notification again as a
                // send-now.
                stored.IsToSendNow = false;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Runs one delivery and logs it. Any exception becomes an entry in errors, prefixed with
        /// the target, and the return value tells whether the delivery succeeded.
        /// </summary>
        private static bool Deliver(List<string> errors, string target, Action action)
        {
            try
            {
                action();
                Log.WriteLine($"Wysłano do: {target}");
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLine($"Błąd wysyłki do: {target}", ex);
                errors.Add($"{target}: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Adresy odbiorców: adresy e-mail i adresy użytkowników; błędne adresy są pomijane
        /// </summary>
        private static List<string> Addresses(IEnumerable<NotificationTarget> targets)
        {
            // Email targets are taken as written. User targets are looked up by user name and
            // replaced with that user's email, and unknown user names add nothing.
            var addresses = targets.Where(t => t.Type == NotificationTarget.Archetype.Email).Select(t => t.Name).ToList();
            var users = targets.Where(t => t.Type == NotificationTarget.Archetype.User).Select(t => t.Name).ToList();
            using (var db = ApplicationDbContext.GetInstance())
                addresses.AddRange(db.UserQuery.Where(u => users.Contains(u.UserName)).Select(u => u.Email).ToList());

            foreach (var address in addresses.Where(a => !Tool.IsValidEmail(a)))
                Log.WriteLine($"Pominięto nieprawidłowy adres e-mail: \"{address}\"");
            // Invalid addresses are dropped, and Distinct removes exact repeats, so an address
            // given both directly and through a user is mailed once. The comparison is
            // case-sensitive.
            return addresses.Where(Tool.IsValidEmail).Distinct().ToList();
        }

        private static void Mail(Notification notification, List<string> addresses, List<(string Path, string MediaType)> files)
        {
            using (var mail = new MailMessage { From = new MailAddress(EmailServicesConfig.SenderAddress), Subject = notification.Title, Body = notification.Content ?? "" })
            {
                addresses.ForEach(a => mail.To.Add(a));
                files.ForEach(f => mail.Attachments.Add(new Attachment(f.Path, f.MediaType)));
                // Only 202 Accepted counts as sent. Any other status throws, and Deliver records
                // it as one error for the whole address list.
                var status = Tool.SendMailAsync(mail).GetAwaiter().GetResult();
                if (status != HttpStatusCode.Accepted)
                    throw new Exception($"Serwer poczty odpowiedział: {(int)status} {status}");
            }
        }

        /// <summary>
        /// Plik załącznika w jego formacie, wyeksportowany tak jak w programie (ExportDocumentService), bez okien
        /// </summary>
        private static (string Path, string MediaType) MakeAttachment(NotificationAttachment attachment, string folder)
        {
            // The format's enum name selects the file extension and media type, so the file is
            // named EscapedName plus that extension inside the temporary folder.
            var format = attachment.Format.ToString();
            var details = ExportDocumentService.AttachmentFileDetails(format);
            var path = Path.Combine(folder, attachment.EscapedName + details.FileExtension);
            switch (attachment.Type)
            {
                case AttachmentType.Analysis: ExportAnalysis(attachment, format, path); break;
                case AttachmentType.Report: ExportReport(attachment.DocumentId, format, path); break;
                case AttachmentType.Sheet: ExportSpreadsheet(attachment.DocumentId, format, path); break;
                // An unknown attachment type throws, which cancels every delivery of this
                // notification.
                default: throw new NotSupportedException($"Nieobsługiwany typ załącznika: {attachment.Type}");
            }
            return (path, details.MediaType);
        }

        private static void ExportAnalysis(NotificationAttachment attachment, string format, string path)
        {
            var analysis = DataService.GetAnalysisWithData(attachment.DocumentId);
            using (var pivot = new PivotGridUC(analysis, SelectedTab.Tab))
            {
                // The cube data is loaded first. A table export also needs its detail and table
                // columns set up before the table grid is exported; any other analysis type
                // exports the pivot grid.
                pivot.LoadTableFromCubeFormat();
                if (attachment.TypeAnalysis == AttachmentTypeAnalysis.Table)
                {
                    pivot.InitDetailsAndTableColumns();
                    ExportDocumentService.ExportPrintableControl(pivot.TableGrid, analysis.Name, format, path);
                }
                else
                    ExportDocumentService.ExportAdhoc(pivot.PivotGrid, analysis.Name, format, path);
            }
        }

        private static void ExportReport(int id, string format, string path)
        {
            // The report is disposed once its document has been exported.
            using (var report = DataService.GetReportWithData(id))
                ExportDocumentService.ExportReport(report.Document, report.Name, format, path);
        }

        private static void ExportSpreadsheet(int id, string format, string path)
        {
            var spreadsheet = DataService.GetSpreadsheetWithData(id);
            // The export goes through a SpreadsheetControl showing the loaded document.
            var control = new SpreadsheetControl { DocumentSource = spreadsheet.Document };
            ExportDocumentService.ExportSpreadsheet(control, spreadsheet.Name, format, path);
        }
    }
}
