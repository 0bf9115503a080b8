/*
 * Drives the notifications screen. It holds the loaded notifications and the current selection,
 * and exposes commands that act on the selected item, open dialogs, and write single fields
 * straight to a fresh database context. The activate and deactivate button visibilities are
 * recomputed whenever the selection changes or the active flag is toggled. Adding and editing open
 * a non-modal edit window. When that window closes with a positive result, the saved notification
 * is reloaded by id and swapped into the list at the old position.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Weldemex.BI.Notifications
{
    public class NotificationsViewModel : ViewModelBase
    {
        /// <summary>
        /// Host callback, also passed to each edit view model so that attachments open the same way
        /// from both screens.
        /// </summary>
        private readonly Action<NotificationAttachment> openAttachment;

        public Notification SelectedNotification
        {
            get { return GetValue<Notification>(); }
            // The change callback raises both visibility properties, so the bindings refresh after
            // every selection change.
            set { SetValue(value, SetActivateDeactivate); }
        }

        public ObservableCollection<Notification> NotificationsCollection
        {
            get { return GetValue<ObservableCollection<Notification>>(); }
            set { SetValue(value); }
        }

        public ObservableCollection<TreeItem> UsersEmailLoc
        {
            get { return GetValue<ObservableCollection<TreeItem>>(); }
            set { SetValue(value); }
        }

        public Action CloseAction
        {
            get { return GetValue<Action>(); }
            set { SetValue(value); }
        }

        /// <summary>
        /// Set while an edit window is open and cleared when it closes; invoking it maximises and
        /// focuses that window.
        /// </summary>
        public Action ActivateEditNotificationWindow
        {
            get { return GetValue<Action>(); }
            set { SetValue(value); }
        }

        public bool ActivateVisible
        {
            get
            {
                // With no selection, Activate shows and Deactivate hides. For example, a selected
                // inactive notification gives Activate true and Deactivate false.
                return SelectedNotification == null || SelectedNotification?.IsActive == false;
            }
        }

        public bool DeactivateVisible
        {
            get
            {
                return SelectedNotification?.IsActive == true;
            }
        }

        public NotificationsViewModel(Action<NotificationAttachment> openAttachment)
        {
            NotificationsCollection = new ObservableCollection<Notification>();
            UsersEmailLoc = new ObservableCollection<TreeItem>();
            this.openAttachment = openAttachment;
            // Raises the initial visibility values for the bindings.
            SetActivateDeactivate();
        }

        [Command]
        public void Properties()
        {
            ReportPropertyView window = new ReportPropertyView(SelectedNotification, DocumentType.Notification);
            window.ShowDialog();
        }

        public bool CanProperties()
        {
            return SelectedNotification != null;
        }

        [Command]
        public void Share()
        {
            ShareView view = new ShareView(DocumentType.Notification, SelectedNotification.Id);
            view.ShowDialog();
        }

        public bool CanShare()
        {
            return SelectedNotification != null && PermissionService.CanShare(SelectedNotification, DocumentType.Notification);
        }

        [Command]
        public void OpenAttachment(object commandParameter)
        {
            // Accepts either a collection of selected objects, using only its first item, or a
            // single attachment; any other parameter is ignored.
            if (commandParameter is ObservableCollection<object> parameter && parameter.FirstOrDefault() is NotificationAttachment attachment)
                openAttachment(attachment);
            else if (commandParameter is NotificationAttachment _attachment)
                openAttachment(_attachment);
        }

        [Command]
        public void Add()
        {
            // The new item has no stored id yet and is not in the list; it is added only when the
            // edit window closes with a positive result.
            SelectedNotification = new Notification { Date = DateTime.Now, IsActive = true };
            EditNotification();
        }

        public bool CanAdd()
        {
            return PermissionService.CanCreateNewNotification();
        }

        [Command]
        public void Edit()
        {
            try
            {
                EditNotification();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public bool CanEdit()
        {
            return SelectedNotification != null && DataPermissionService.CanSave(SelectedNotification);
        }

        [Command]
        public void Delete()
        {
            try
            {
                // The prompt is the localised resource text followed by the quoted notification
                // name and a question mark.
                string message = Application.Current.FindResource("notificationDeleteQuestion").ToString();
                message += $" \"{SelectedNotification.Name}\"?";
                QuestionView window = new QuestionView(message);
                if (window.ShowDialog() == true)
                {
                    using (var db = ApplicationDbContext.GetInstance())
                    {
                        // Deletes by id through a new context. If the row is already gone, the
                        // item is still removed from the list.
                        var toRemove = db.Notifications.FirstOrDefault(x => x.Id == SelectedNotification.Id);
                        if (toRemove != null)
                        {
                            db.Notifications.Remove(toRemove);
                            db.SaveChanges();
                        }
                    }
                    NotificationsCollection.Remove(SelectedNotification);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        public bool CanDelete()
        {
            return SelectedNotification != null && PermissionService.CanDelete(SelectedNotification, DocumentType.Notification);
        }

        [Command]
        public void ToggleActivate()
        {
            // Flips the in-memory flag first and then copies it to the stored row; if no row
            // matches, only the in-memory object changes.
            SelectedNotification.IsActive = !SelectedNotification.IsActive;
            using (var db = ApplicationDbContext.GetInstance())
            {
                var toSave = db.Notifications.FirstOrDefault(x => x.Id == SelectedNotification.Id);
                if (toSave != null)
                {
                    toSave.IsActive = SelectedNotification.IsActive;
                    db.SaveChanges();
                }
            }
            // The computed visibility properties are refreshed only by this call, so it must
            // follow the toggle.
            SetActivateDeactivate();
        }

        public bool CanToggleActivate()
        {
            return SelectedNotification != null && DataPermissionService.CanSave(SelectedNotification);
        }

        [Command]
        public void Start()
        {
            // Demo installations only show a message and never set the send flag.
            if(LocalInfo.Demo == true)
            {
                InfoView.Show("Wysyłka powiadomień w wersji demo jest niedostępna.");
                return;
            }

            QuestionView window = new QuestionView(Application.Current.FindResource("notificationStartQuestion").ToString());
            if (window.ShowDialog() == true)
            {
                // Only marks the notification for immediate sending by persisting IsToSendNow; no
                // sending happens here.
                SelectedNotification.IsToSendNow = true;
                using (var db = ApplicationDbContext.GetInstance())
                {
                    var toSave = db.Notifications.FirstOrDefault(x => x.Id == SelectedNotification.Id);
                    if (toSave != null)
                    {
                        toSave.IsToSendNow = SelectedNotification.IsToSendNow;
                        db.SaveChanges();
                    }
                }
            }
        }

        public bool CanStart()
        {
            return SelectedNotification != null && PermissionService.CanRunSendNowNotification(SelectedNotification);
        }

        [Command]
        public void Refresh()
        {
            try
            {
                // The selection is cleared first so that no item from the old list stays selected.
                // The collection is then replaced as a whole rather than refilled.
                SelectedNotification = null;
                NotificationsCollection = new ObservableCollection<Notification>(DataService.CompleteNotifications());
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        [Command]
        public void Close()
        {
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Opens the edit window non-modally. The Closed handler captures the notification that was
        /// being edited, so later selection changes do not affect which list entry gets replaced.
        /// </summary>
        private void EditNotification()
        {
            var editedNotification = SelectedNotification;
            var notificationEdit = new NotificationEditView(new NotificationEditViewModel(openAttachment, editedNotification));
            notificationEdit.Closed += (s, e) =>
            {
                // Cleared whatever the result, so a closed window is never reactivated.
                ActivateEditNotificationWindow = null;
                if ((s as NotificationEditView).Result)
                {
                    try
                    {
                        // For an item at index 3, the reloaded copy is inserted at 3, which pushes
                        // the old item to 4; removing the old item then leaves the copy at 3. For
                        // a new notification, IndexOf gives -1, so the copy is appended and the
                        // Remove call finds nothing.
                        int selectedIndex = NotificationsCollection.IndexOf(editedNotification);
                        var newNotification = DataService.GetCompleteNotification((s as NotificationEditView).Id);

                        if (selectedIndex >= 0)
                            NotificationsCollection.Insert(selectedIndex, newNotification);
                        else
                            NotificationsCollection.Add(newNotification);

                        NotificationsCollection.Remove(editedNotification);
                        // Selecting the reloaded copy also refreshes the button visibility.
                        SelectedNotification = newNotification;
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                    }
                }
            };
            ActivateEditNotificationWindow = () =>
            {
                notificationEdit.WindowState = WindowState.Maximized;
                notificationEdit.Activate();
            };
            notificationEdit.Show();
        }

        /// <summary>
        /// Notifies both computed visibility properties together.
        /// </summary>
        private void SetActivateDeactivate()
        {
            RaisePropertiesChanged(nameof(ActivateVisible), nameof(DeactivateVisible));
        }
    }
}
