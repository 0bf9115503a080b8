/*
 * Backs a dialog that shares one document (an analysis, report, sheet or notification) with users
 * and teams. The constructor stores the document's type, id and close callback, then LoadData
 * fills Users and Teams and calls the per-type SetSelection method, which drops the author from
 * Users and marks existing shares through Preview and Edit. Save sends the type through
 * SaveChanges to a per-type method that rewrites the document's share rows from the current
 * selection. Each load and each save gets its context from ApplicationDbContext.GetInstance in a
 * using declaration, so the context is disposed when that method ends.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Weldemex.BI.Data.ViewModel
{
    public class ShareViewModel : ViewModelBase
    {
        /// <summary>
        /// Callback that closes the dialog. It may be null, which is why every call uses ?.Invoke.
        /// </summary>
        Action close;
        
        /// <summary>
        /// Set once in the constructor, and read both by LoadData and by SaveChanges to pick the
        /// entity type and row.
        /// </summary>
        private DocumentType documentType;
        private int documentId;
        
        /// <summary>
        /// One entry per team, ordered by name. Preview marks a team the document is shared with,
        /// and Edit is written to the share row only when Preview is also set.
        /// </summary>
        public ObservableCollection<TeamShareDocument> Teams
        { 
            get => GetProperty(() => Teams); 
            set => SetProperty(() => Teams, value); 
        }

        /// <summary>
        /// Every user from UserQuery except the document's author, who is removed during selection.
        /// </summary>
        public ObservableCollection<UserShareDocument> Users
        {
            get => GetProperty(() => Users);
            set => SetProperty(() => Users, value);
        }

        /// <summary>
        /// Loaded as the inverse of the document's Edit flag and saved back as Edit = !OnlyPreview,
        /// so true means the document is stored with Edit false.
        /// </summary>
        public bool OnlyPreview
        {
            get => GetProperty(() => OnlyPreview);
            set => SetProperty(() => OnlyPreview, value);
        }

        /// <summary>
        /// LoadData runs synchronously and has no catch. If the document is missing, the exception
        /// from the SetSelection method comes out of this constructor.
        /// </summary>
        public ShareViewModel(DocumentType documentType, int documentId, Action close)
        {
            this.close = close;
            this.documentType = documentType;
            this.documentId = documentId;

            LoadData(documentType, documentId);
        }

        /// <summary>
        /// The dialog closes only when SaveChanges returns true. After any failure it stays open
        /// with the user's edits intact.
        /// </summary>
        [Command]
        public void Save()
        {
            if (SaveChanges())
                close?.Invoke();
        }

        /// <summary>
        /// An unknown document type returns false. Each per-type save catches and logs its own
        /// exceptions and returns false, so those failures are logged but not shown to the user.
        /// </summary>
        private bool SaveChanges()
        {
            try
            {
                switch (documentType)
                {
                    case DocumentType.Analysis:
                        return SaveAnalysis(documentId);

                    case DocumentType.Report:
                        return SaveReport(documentId);

                    case DocumentType.Sheet:
                        return SaveSheet(documentId);

                    case DocumentType.Notification:
                        return SaveNotification(documentId);

                    default: return false;
                }
            }
            catch (Exception e)
            {
                ErrorInfoView.Show(e);
            }

            return false;
        }

        /// <summary>
        /// The Include calls load the existing share rows into the context, so the Clear calls
        /// below act on tracked rows. A missing notification returns false without logging.
        /// </summary>
        private bool SaveNotification(int documentId)
        {
            try
            {
                using var context = ApplicationDbContext.GetInstance();

                var notification = context.Notifications
                    .Include(x => x.NotificationUsers)
                    .Include(x => x.NotificationTeams)
                    .FirstOrDefault(x => x.Id == documentId);

                if (notification == null)
                    return false;

                // Document-level flag, separate from the per-user and per-team Edit values written
                // below.
                notification.Edit = !OnlyPreview;

                // The old rows are cleared before the new ones are added, so after saving the
                // stored set matches the current selection exactly. For example, team 3 with
                // Preview true and Edit false becomes one row with Edit false. Team 5 with Preview
                // false but Edit true gets no row, because its Edit is ignored.
                notification.NotificationTeams.Clear();

                foreach (var team in Teams.Where(x => x.Preview))
                    notification.NotificationTeams.Add(new NotificationTeam 
                    { 
                        Edit = team.Edit,
                        TeamId = team.Id
                    });

                notification.NotificationUsers.Clear();

                foreach (var user in Users.Where(x => x.Preview))
                    notification.NotificationUsers.Add(new NotificationUser 
                    { 
                        Edit = user.Edit,
                        UserId = user.Id
                    });

                // A single SaveChanges commits the document flag and both share collections
                // together. Any exception is logged and turns into false.
                context.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Same replace-all steps as SaveNotification, applied to the spreadsheet and its Users and
        /// Teams rows.
        /// </summary>
        private bool SaveSheet(int documentId)
        {
            try
            {
                using var context = ApplicationDbContext.GetInstance();

                var spreadsheet = context.Spreadsheet
                    .Include(x => x.Users)
                    .Include(x => x.Teams)
                    .FirstOrDefault(x => x.Id == documentId);

                if (spreadsheet == null)
                    return false;

                spreadsheet.Edit = !OnlyPreview;

                spreadsheet.Teams.Clear();

                foreach (var team in Teams.Where(x => x.Preview))
                    spreadsheet.Teams.Add(new SpreadsheetTeam
                    {
                        Edit = team.Edit,
                        TeamId = team.Id
                    });

                spreadsheet.Users.Clear();

                foreach (var user in Users.Where(x => x.Preview))
                    spreadsheet.Users.Add(new SpreadsheetUser
                    {
                        Edit = user.Edit,
                        UserId = user.Id
                    });

                context.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Same replace-all steps as SaveNotification, applied to the report and its Users and
        /// Teams rows.
        /// </summary>
        private bool SaveReport(int documentId)
        {
            try
            {
                using var context = ApplicationDbContext.GetInstance();

                var report = context.Report
                    .Include(x => x.Users)
                    .Include(x => x.Teams)
                    .FirstOrDefault(x => x.Id == documentId);

                if (report == null)
                    return false;

                report.Edit = !OnlyPreview;

                report.Teams.Clear();

                foreach (var team in Teams.Where(x => x.Preview))
                    report.Teams.Add(new ReportTeam {
                        Edit = team.Edit,
                        TeamId = team.Id,
                    });

                report.Users.Clear();

                foreach (var user in Users.Where(x => x.Preview))
                    report.Users.Add(new ReportUser
                    {
                        Edit = user.Edit,
                        UserId = user.Id
                    });

                context.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Same replace-all steps as SaveNotification, applied to the analysis and its Users and
        /// Teams rows.
        /// </summary>
        private bool SaveAnalysis(int documentId)
        {
            try
            {
                using var context = ApplicationDbContext.GetInstance();

                var analysis = context.Analysis
                    .Include(x => x.Users)
                    .Include(x => x.Teams)
                    .FirstOrDefault(x => x.Id == documentId);

                if (analysis == null)
                    return false;

                analysis.Edit = !OnlyPreview;

                analysis.Teams.Clear();

                foreach (var team in Teams.Where(x => x.Preview))
                    analysis.Teams.Add(new AnalysisTeam
                    {
                        Edit = team.Edit,
                        TeamId = team.Id
                    });

                analysis.Users.Clear();

                foreach (var user in Users.Where(x => x.Preview))
                    analysis.Users.Add(new AnalysisUser
                    {
                        Edit = user.Edit,
                        UserId = user.Id
                    });

                context.SaveChanges();

                return true;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Closes without saving. Changes to Users, Teams and OnlyPreview live only in memory and
        /// are dropped.
        /// </summary>
        [Command]
        public void Close()
        {
            close?.Invoke();
        }

        /// <summary>
        /// Builds both lists with Preview and Edit left at their defaults, then lets the per-type
        /// method mark the existing shares. The ObservableCollection constructors enumerate the
        /// queries right away, while the context is still open. Users keep the order of UserQuery,
        /// whereas teams are sorted by name. For a type not matched below, nothing is marked and
        /// OnlyPreview keeps its current value.
        /// </summary>
        private void LoadData(DocumentType documentType, int documentId)
        {
            using var context = ApplicationDbContext.GetInstance();

            Users = new ObservableCollection<UserShareDocument>(context.UserQuery.Select(x => new UserShareDocument 
            {
                Name = x.DisplayName,
                Id = x.Id

            }));

            var query = context.Teams.OrderBy(x => x.Name);

            Teams = new ObservableCollection<TeamShareDocument>(query.Select(x => new TeamShareDocument
            {
                Name = x.Name,
                Id = x.Id
            }));

            switch (documentType)
            {
                case DocumentType.Analysis:
                    SetSelectionAnalysis(documentId, context);
                    break;

                case DocumentType.Report:
                    SetSelectionReport(documentId, context);
                    break;

                case DocumentType.Sheet:
                    SetSelectionSpreadsheet(documentId, context);
                    break;

                case DocumentType.Notification:
                    SetSelectionNotification(documentId, context);
                    break;
            }
        }

        /// <summary>
        /// Throws SmException when the analysis is missing; the other three SetSelection methods
        /// throw a plain Exception. The author is removed from Users, so no row for the author can
        /// be written on save. A share row whose user or team is not in the lists is skipped. For
        /// example, an existing row for user 7 with Edit true sets user 7 to Preview true and Edit
        /// true.
        /// </summary>
        private void SetSelectionAnalysis(int documentId, ApplicationDbContext context)
        {
            var analysis = context.Analysis
                .Include(x => x.Users)
                .Include(x => x.Teams)
                .FirstOrDefault(x => x.Id == documentId);

            if (analysis == null)
                throw new SmException("Nie odnaleziono analizy.");

            // Read from the analysis itself, before any per-user or per-team flags are applied.
            OnlyPreview = !analysis.Edit;

            var user = Users.FirstOrDefault(x => x.Id == analysis.AuthorId);

            if (user != null)
                Users.Remove(user);

            // Uses FirstOrDefault, so if two share rows point to the same user, the later row's
            // Edit value wins.
            foreach (var analysisUsers in analysis.Users)
            {
                var userBox = Users.FirstOrDefault(x => x.Id == analysisUsers.UserId);

                if (userBox != null)
                {
                    userBox.Preview = true;
                    userBox.Edit = analysisUsers.Edit;
                }
            }

            foreach (var analysisTeams in analysis.Teams)
            {
                var teamBox = Teams.FirstOrDefault(x => x.Id == analysisTeams.TeamId);

                if (teamBox != null)
                {
                    teamBox.Preview = true;
                    teamBox.Edit = analysisTeams.Edit;
                }
            }
        }

        /// <summary>
        /// Same marking as SetSelectionAnalysis, but based on the report's share rows and author.
        /// </summary>
        private void SetSelectionReport(int documentId, ApplicationDbContext context)
        {
            var report = context.Report
                .Include(x => x.Users)
                .Include(x => x.Teams)
                .FirstOrDefault(x => x.Id == documentId);

            if (report == null)
                throw new Exception("Nie odnaleziono analizy.");

            OnlyPreview = !report.Edit;

            var user = Users.FirstOrDefault(x => x.Id == report.AuthorId);

            if (user != null)
                Users.Remove(user);

            foreach (var analysisUsers in report.Users)
            {
                var userBox = Users.FirstOrDefault(x => x.Id == analysisUsers.UserId);

                if (userBox != null)
                {
                    userBox.Preview = true;
                    userBox.Edit = analysisUsers.Edit;
                }
            }

            foreach (var reportTeams in report.Teams)
            {
                var teamBox = Teams.FirstOrDefault(x => x.Id == reportTeams.TeamId);

                if (teamBox != null)
                {
                    teamBox.Preview = true;
                    teamBox.Edit = reportTeams.Edit;
                }
            }
        }

        /// <summary>
        /// Same marking as SetSelectionAnalysis, but based on the spreadsheet's share rows and
        /// author.
        /// </summary>
        private void SetSelectionSpreadsheet(int documentId, ApplicationDbContext context)
        {
            var spreadsheet = context.Spreadsheet
                .Include(x => x.Users)
                .Include(x => x.Teams)
                .FirstOrDefault(x => x.Id == documentId);

            if (spreadsheet == null)
                throw new Exception("Nie odnaleziono analizy.");

            OnlyPreview = !spreadsheet.Edit;

            var user = Users.FirstOrDefault(x => x.Id == spreadsheet.AuthorId);

            if (user != null)
                Users.Remove(user);

            foreach (var spreadsheetUser in spreadsheet.Users)
            {
                var userBox = Users.FirstOrDefault(x => x.Id == spreadsheetUser.UserId);

                if (userBox != null)
                {
                    userBox.Preview = true;
                    userBox.Edit = spreadsheetUser.Edit;
                }
            }

            foreach (var spreadsheetTeam in spreadsheet.Teams)
            {
                var teamBox = Teams.FirstOrDefault(x => x.Id == spreadsheetTeam.TeamId);

                if (teamBox != null)
                {
                    teamBox.Preview = true;
                    teamBox.Edit = spreadsheetTeam.Edit;
                }
            }
        }

        /// <summary>
        /// Same marking as SetSelectionAnalysis, but based on NotificationUsers, NotificationTeams
        /// and the notification's author.
        /// </summary>
        private void SetSelectionNotification(int documentId, ApplicationDbContext context)
        {
            var notification = context.Notifications
                .Include(x => x.NotificationUsers)
                .Include(x => x.NotificationTeams)
                .FirstOrDefault(x => x.Id == documentId);

            if (notification == null)
                throw new Exception("Nie odnaleziono analizy.");

            OnlyPreview = !notification.Edit;

            // The author is removed here, which only affects the dialog's list. A share row for
            // the author that already exists in the database is dropped on the next save, because
            // the rebuilt collections are built only from the list.
            var user = Users.FirstOrDefault(x => x.Id == notification.AuthorId);

            if (user != null)
                Users.Remove(user);

            foreach (var notificationUser in notification.NotificationUsers)
            {
                var userBox = Users.FirstOrDefault(x => x.Id == notificationUser.UserId);

                if (userBox != null)
                {
                    userBox.Preview = true;
                    userBox.Edit = notificationUser.Edit;
                }
            }

            foreach (var notificationTeam in notification.NotificationTeams)
            {
                var teamBox = Teams.FirstOrDefault(x => x.Id == notificationTeam.TeamId);

                if (teamBox != null)
                {
                    teamBox.Preview = true;
                    teamBox.Edit = notificationTeam.Edit;
                }
            }
        }
    }
}
