/*
 * Drives a WPF dialog that creates or edits a notification. It loads the notification, shows its
 * recipients as a three-group tree, and lets the user attach documents and add users, email
 * addresses and network folders. It then writes everything back through Entity Framework. All
 * edits go to the in-memory SelectedNotification, and UsersEmailLoc is rebuilt from
 * SelectedNotification.Users after each recipient change. Monthly schedules are translated between
 * the notification's PeriodNr and DaysOfWeek fields and a DevExpress RecurrenceInfo, by
 * ReadRecurenceInfo on load and PrepraeMonthlyRecurencePeriodNr on save. Save either inserts a new
 * row or merges edits into the stored one by Id, and reports the outcome through
 * CloseNotificationAction.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.XtraScheduler;
using Microsoft.EntityFrameworkCore;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.View;
using Weldemex.BI.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.Notifications
{
    /// <summary>
    /// Property values live in the DevExpress ViewModelBase store through GetValue and SetValue, so
    /// each setter raises change notification for bindings.
    /// </summary>
    public class NotificationEditViewModel : ViewModelBase
    {
        /// <summary>
        /// Supplied by the creator of the dialog and called only after the user confirms in
        /// OpenAttachmentLogic.
        /// </summary>
        private readonly Action<NotificationAttachment> openAttachment;

        #region " Properties "

        public Notification SelectedNotification
        {
            get { return GetValue<Notification>(); }
            // The change callback re-raises ActivateVisible and DeactivateVisible, because both
            // are computed from this object and have no setters of their own.
            set { SetValue<Notification>(value, SetActivateDeactivate); }
        }

        /// <summary>
        /// Holds the recurrence editor state. It is only filled from the notification when the type
        /// is MonthlyRecurrence, and is only read back on save for that type.
        /// </summary>
        public RecurrenceInfo RecurenceInfo
        {
            get { return GetValue<RecurrenceInfo>(); }
            set { SetValue<RecurrenceInfo>(value); }
        }

        public ObservableCollection<NotificationType> NotificationTypesCollection
        {
            get { return GetValue<ObservableCollection<NotificationType>>(); }
            set { SetValue<ObservableCollection<NotificationType>>(value); }
        }

        /// <summary>
        /// Tree source for the recipients list. RefreshNotificationTargets replaces it with a new
        /// collection instead of mutating it.
        /// </summary>
        public ObservableCollection<TreeItem> UsersEmailLoc
        {
            get { return GetValue<ObservableCollection<TreeItem>>(); }
            set { SetValue<ObservableCollection<TreeItem>>(value); }
        }

        public TreeItem SelectedUser
        {
            get { return GetValue<TreeItem>(); }
            set { SetValue<TreeItem>(value); }
        }

        public Action CloseAction
        {
            get { return GetValue<Action>(); }
            set { SetValue<Action>(value); }
        }

        /// <summary>
        /// Receives (saved, id): true with the stored Id after a successful save, false with 0 on
        /// cancel or when the edited row no longer exists. Save and CancelEdit call it without a
        /// null check, so the creator must assign it.
        /// </summary>
        public Action<bool,int> CloseNotificationAction
        {
            get { return GetValue<Action<bool, int>>(); }
            set { SetValue<Action<bool, int>>(value); }
        }

        public bool ActivateVisible
        {
            get
            {
                // With no notification loaded the Activate button is shown; otherwise it is shown
                // only for an inactive notification.
                return this.SelectedNotification==null?true:!this.SelectedNotification.IsActive;
            }           
        }

        public bool DeactivateVisible
        {
            get
            {
                // Exact opposite of ActivateVisible, falling back to false when no notification is
                // set.
                return this.SelectedNotification?.IsActive ?? false;
            }
        }

        public object WindowTitle
        {
            get { return GetValue<object>(); }
            set { SetValue<object>(value); }
        }

        /// <summary>
        /// Owner window handed to OpenDocumentView when attachments are picked.
        /// </summary>
        public Window Window { get; set; }

        #endregion

        #region " Constructors "

        /// <summary>
        /// The argument must be non-null because its Id is read directly. An Id of 0 selects the
        /// "new" title.
        /// </summary>
        public NotificationEditViewModel(Action<NotificationAttachment> openAttachment, Notification selectedNotification)
        {
            // Loads a full copy for editing by Id. If the service returns null, a blank
            // notification dated now is used instead.
            SelectedNotification= DataService.CompleteNotificationToEdit(selectedNotification.Id)??new Notification() { Date=DateTime.Now };            
            if(selectedNotification.Id!=0) WindowTitle= Application.Current.FindResource("notificationEdit");
            else WindowTitle = Application.Current.FindResource("notificationNew");
            NotificationTypesCollection = new ObservableCollection<NotificationType>(Enum.GetValues(typeof(Data.Model.NotificationType)).Cast<NotificationType>().Distinct());
            UsersEmailLoc = new ObservableCollection<TreeItem>();

            // Run after SelectedNotification is set, since the tree is built from its Users.
            RefreshNotificationTargets();
            this.openAttachment=openAttachment;            
            SetActivateDeactivate();

            // Only a 7-character string is decoded into the day mask, with index 0 as Sunday. For
            // example, "1000001" gives Sunday and Saturday.
            if (SelectedNotification.DaysOfWeekAsString?.Length==7)
                SelectedNotification.DaysOfWeek=SelectedNotification.DaysOfWeekAsString.Select(x => x=='1').ToArray();

            // Must come after the mask is decoded, because ReadRecurenceInfo reads DaysOfWeek for
            // week-based monthly rules.
            if (SelectedNotification.Type == Data.Model.NotificationType.MonthlyRecurrence) ReadRecurenceInfo();
            else RecurenceInfo = new RecurrenceInfo();
        }
        #endregion

        /// <summary>
        /// Turns the stored monthly fields into editor form. DelayBetweenPeriods becomes the
        /// periodicity. A positive PeriodNr is a day of the month. Negative codes -1 to -4 and -9
        /// pick the first to fourth or the last week, combined with the weekday mask.
        /// </summary>
        private void ReadRecurenceInfo()
        {
            RecurenceInfo = new RecurrenceInfo() { Type = RecurrenceType.Monthly };
            bool[] m = SelectedNotification.DaysOfWeek;

            RecurenceInfo.Periodicity=SelectedNotification.DelayBetweenPeriods;
            // Example: PeriodNr 15 gives "day 15 of every N months", with WeekDays set to
            // EveryDay.
            if (SelectedNotification.PeriodNr > 0)
            {
                RecurenceInfo.WeekOfMonth = WeekOfMonth.None;
                RecurenceInfo.DayNumber= SelectedNotification.PeriodNr;
                RecurenceInfo.WeekDays=WeekDays.EveryDay;
            }
            else
            {
                // Example: PeriodNr -2 with only index 1 set in the mask gives "second Monday".
                // Zero or an unlisted negative code leaves WeekOfMonth at its default and still
                // applies the mask.
                switch (SelectedNotification.PeriodNr)
                {
                    case -1: RecurenceInfo.WeekOfMonth=WeekOfMonth.First; break;
                    case -2: RecurenceInfo.WeekOfMonth=WeekOfMonth.Second; break;
                    case -3: RecurenceInfo.WeekOfMonth=WeekOfMonth.Third; break;
                    case -4: RecurenceInfo.WeekOfMonth=WeekOfMonth.Fourth; break;
                    case -9: RecurenceInfo.WeekOfMonth=WeekOfMonth.Last; break;
                    default: break;
                }                
                RecurenceInfo.WeekDays = Mask2WeekDays(m);
            }
        }

        /// <summary>
        /// Converts the 7-element day mask into DevExpress WeekDays flags. Index 0 is Sunday and
        /// indexes 1 to 6 are Monday to Saturday, so the array needs at least seven entries.
        /// </summary>
        private WeekDays Mask2WeekDays(bool[] pSrc)
        {
            WeekDays r = WeekDays.None;
            r |= (pSrc[1]) ? WeekDays.Monday : WeekDays.None;
            r |= (pSrc[2]) ? WeekDays.Tuesday : WeekDays.None;
            r |= (pSrc[3]) ? WeekDays.Wednesday : WeekDays.None;
            r |= (pSrc[4]) ? WeekDays.Thursday : WeekDays.None;
            r |= (pSrc[5]) ? WeekDays.Friday : WeekDays.None;
            r |= (pSrc[6]) ? WeekDays.Saturday : WeekDays.None;
            r |= (pSrc[0]) ? WeekDays.Sunday : WeekDays.None;
            return r;
        }

        #region " Methods "

        [Command]
        public void Close()
        {
            // Does nothing when no close action has been assigned.
            this.CloseAction?.Invoke();
        }

        [Command()]
        public void Save()
        {
            // Any exception, including the SmException from CheckData, is shown to the user. The
            // dialog then stays open with its edits.
            try
            {
                if (CheckData())
                {
                    // PeriodNr is derived from the editor first, because the next line branches on
                    // its sign.
                    if (SelectedNotification.Type == Data.Model.NotificationType.MonthlyRecurrence) PrepraeMonthlyRecurencePeriodNr();

                    // A negative PeriodNr means a week-of-month rule, so the weekday selection in
                    // the editor becomes the stored day mask.
                    if (SelectedNotification.PeriodNr<0) SelectedNotification.SetMaskByWeekDays(RecurenceInfo.WeekDays);
                    // Serialises the mask as one character per day, matching the 7-character
                    // decoding in the constructor. For example, Monday and Tuesday only give
                    // "0110000".
                    SelectedNotification.DaysOfWeekAsString= string.Join("", SelectedNotification.DaysOfWeek.Select(x => x ? '1': '0'));

                    // For daily notifications the time of Date is replaced by Hour. A Date at
                    // 10:15 with Hour 08:00 becomes the same day at 08:00.
                    if(SelectedNotification.Type== Data.Model.NotificationType.Daily)
                        SelectedNotification.Date=SelectedNotification.Date.Date.Add(SelectedNotification.Hour);

                    // A fresh context per save, disposed when the block ends.
                    using (ApplicationDbContext bidb = ApplicationDbContext.GetInstance())
                    {
                       
                        if (SelectedNotification.Id == 0)
                        {
                            // New notifications are stored as active. The generated Id is
                            // available after SaveChanges and is passed to the caller.
                            bidb.Notifications.Add(SelectedNotification);
                            SelectedNotification.IsActive = true;
                            bidb.SaveChanges();
                            CloseNotificationAction.Invoke(true, SelectedNotification.Id);
                        }
                        else
                        {
                            // The stored row is reloaded with its attachments and targets, so the
                            // in-memory copy is never attached. Changes are copied field by field
                            // onto this tracked instance.
                            Notification modifiedNotification = bidb.Notifications.Include(x => x.Attachments).Include(x => x.Users).FirstOrDefault(x=>x.Id== SelectedNotification.Id);
                            if (modifiedNotification == null)
                            {
                                CloseNotificationAction.Invoke(false, 0);
                                return;
                            }

                            // Only these scalar fields are transferred. Any other property changed
                            // on SelectedNotification is not written by this branch.
                            modifiedNotification.Content = SelectedNotification.Content;
                            modifiedNotification.Date=SelectedNotification.Date;
                            modifiedNotification.DaysOfWeekAsString = SelectedNotification.DaysOfWeekAsString;
                            
                            modifiedNotification.DelayBetweenPeriods=SelectedNotification.DelayBetweenPeriods;
                            modifiedNotification.Hour = SelectedNotification.Hour;
                            modifiedNotification.IsActive = SelectedNotification.IsActive;
                            modifiedNotification.IsToSendNow = SelectedNotification.IsToSendNow;
                            modifiedNotification.Name=SelectedNotification.Name;
                            modifiedNotification.PeriodNr=SelectedNotification.PeriodNr;
                            modifiedNotification.Title = SelectedNotification.Title;
                            modifiedNotification.Type=SelectedNotification.Type;
                            modifiedNotification.TypeAsString=SelectedNotification.TypeAsString;

                            //Usuwanie z bazy danych.
                            List<NotificationAttachment> removedAtachs=modifiedNotification.Attachments.Where(x => !SelectedNotification.Attachments.Select(a => a.Id).Contains(x.Id)).ToList();
                            bidb.NotificationAttachments.RemoveRange(removedAtachs);

                            // Recipients are deleted by the same Id comparison.
                            List<NotificationTarget> removedTarg=modifiedNotification.Users.Where(x=>!SelectedNotification.Users.Select(u=>u.Id).Contains(x.Id)).ToList();
                            bidb.NotificationTargets.RemoveRange(removedTarg);                            

                            //Dodawanie nowych plus aktualizowanie obecnych.
                            foreach (NotificationAttachment item in SelectedNotification.Attachments)
                            {
                                // Id 0 marks an item created in this dialog, so it is inserted
                                // through the tracked collection.
                                if (item.Id == 0)
                                {
                                    modifiedNotification.Attachments.Add(item);
                                }
                                else
                                {
                                    // Existing attachments get their editable fields copied. An Id
                                    // not found among the stored ones is ignored.
                                    NotificationAttachment a = modifiedNotification.Attachments.FirstOrDefault(x=>x.Id == item.Id);
                                    if (a != null)
                                    {
                                        a.Name = item.Name;
                                        a.Type = item.Type;
                                        a.Type = item.Type;
                                        a.Format = item.Format;
                                        a.TypeAnalysis = item.TypeAnalysis;
                                    }
                                }
                            }
                            foreach (NotificationTarget item in SelectedNotification.Users)
                            {
                                // New recipients are inserted. Existing ones have only their name
                                // and type updated.
                                if (item.Id == 0)
                                    modifiedNotification.Users.Add(item);
                                else
                                {
                                    NotificationTarget a = modifiedNotification.Users.FirstOrDefault(x=>x.Id==item.Id);
                                    if (a != null)
                                    {
                                        a.Name = item.Name;
                                        a.Type = item.Type;
                                    }
                                }
                            }
                            // Stamps the edit time and the current user before the single
                            // SaveChanges that commits all of the above.
                            modifiedNotification.ModificationDate = DateTime.Now;
                            modifiedNotification.ModificationAuthorId = PermissionService.CurentUserId;

                            bidb.SaveChanges();
                            CloseNotificationAction.Invoke(true,modifiedNotification.Id);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorInfoView.Show(ex);
            }            
        }

        [Command()]
        public void ChangeFormat(object commandParameter)
        {
            try
            {
                // Only attachments are handled. The format dialog result is applied only when it
                // closes with true, and errors are logged rather than shown.
                NotificationAttachment attachment = commandParameter as NotificationAttachment;
                if (attachment != null)
                {
                    ChooseFormatViewModel fvm = new ChooseFormatViewModel(attachment);                    
                    ChooseFormatView f=new ChooseFormatView(fvm);
                    if (f.ShowDialog()==true)
                    {
                        attachment.Format=fvm.SelectedFormat;
                        attachment.TypeAnalysis = fvm.SelectedType;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Can-method for the ChangeFormat command. It returns true only when the parameter is a
        /// NotificationAttachment.
        /// </summary>
        public bool CanChangeFormat(object commandParameter)
        {
            NotificationAttachment attachment = commandParameter as NotificationAttachment;
            if (attachment != null)
            {
                return true;
            }
            else return false;
        }

        [Command()]
        public void AddAttachment(object commandParameter)
        {
            // The parameter is the name of an AttachmentType value. Anything that is not a string
            // or does not parse is ignored silently.
            string commandParam = (commandParameter as string);
            if(commandParam!=null)
            {
                AttachmentType dt;
                bool parsed=Enum.TryParse<AttachmentType>(commandParam, out dt);
                if (parsed)
                {
                    List<NotificationAttachment> attchs = new List<NotificationAttachment>();
                    // MapType throws for attachment types it does not map, and that exception is
                    // not caught here.
                    OpenDocumentView f = new OpenDocumentView(MapType(dt),Window);
                    
                    if (f.ShowDialog()==true)
                    {
                        foreach (SmEntity doc in f.ViewModel.SelectedDocuments)
                        {
                            attchs.Add(new NotificationAttachment() { Type = dt, DocumentId = doc.Id, Name = doc.Name });
                        }
                    }
                    if (attchs.Count > 0)
                    {
                        // One format dialog is shown for the first picked document, and its choice
                        // is applied to all of them. Cancelling it discards the whole selection.
                        ChooseFormatViewModel fvm = new ChooseFormatViewModel(attchs.First());
                        ChooseFormatView f1=new ChooseFormatView(fvm);
                        if (f1.ShowDialog()==true)
                        {
                            foreach (NotificationAttachment item in attchs)
                            {
                                item.Format=fvm.SelectedFormat;
                                item.TypeAnalysis = fvm.SelectedType;
                                // Attachments only go to the in-memory list with Id 0. They reach
                                // the database on Save.
                                SelectedNotification.Attachments.Add(item);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps the attachment kind to the document kind the picker lists. The four handled values
        /// correspond one to one.
        /// </summary>
        private DocumentType MapType(AttachmentType type)
        {
            switch (type)
            {
                case AttachmentType.Analysis: return DocumentType.Analysis;
                case AttachmentType.Report: return DocumentType.Report;
                case AttachmentType.Dashboard: return DocumentType.Dashboard;
                case AttachmentType.Spreadsheet: return DocumentType.Spreadsheet;
                default: throw new ArgumentOutOfRangeException(nameof(type));
            }
        }

        [Command()]
        public void AddUser()
        {
            string nonEmailUsers = "";
            UserListViewModel fvm = new UserListViewModel();            
            UserListView f = new UserListView(fvm);            
            f.ShowDialog();
            // Users whose email fails validation are collected into nonEmailUsers and skipped. The
            // rest are added by user name unless the same name and type are already present.
            if (fvm.dialogResult)
            {
                foreach (User item in fvm.SelectedUsersCollection)
                {
                    if (!Validator.IsValidEmail(item.Email)) { nonEmailUsers += (item.UserName + " - " + Application.Current.FindResource("userNoEmail").ToString() + "\r\n"); continue; }
                    if (!SelectedNotification.Users.Contains(item.UserName,NotificationTarget.Archetype.User)) SelectedNotification.Users.Add(item.UserName, NotificationTarget.Archetype.User);
                }
                RefreshNotificationTargets();
            }
        }

        [Command()]
        public void AddNetLocalization()
        {
            System.Windows.Forms.FolderBrowserDialog browserDialog=new System.Windows.Forms.FolderBrowserDialog() { Description="Wybierz lokalizacje, w której zapisane maja być wybrane dokumenty." };
            if (browserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Tries to convert the picked path to its universal network form. An empty result
                // means no conversion, and the raw path is kept.
                string universal = Tool.GetUniversalName(browserDialog.SelectedPath);
                if(universal.Length==0)
                {
                    universal = browserDialog.SelectedPath;
                }
                // Only UNC paths starting with \\ are accepted, so a local folder such as C:\Data
                // is rejected with a message.
                if (!universal.StartsWith(@"\\"))
                {
                    InfoView.Show("Wybrany katalog nie jest dostępny w sieci.");
                    return;
                }
                //Sciezka jednoznaczna.
                if (SelectedNotification.Users.Contains(universal, NotificationTarget.Archetype.Lockation))
                {
                    InfoView.Show(universal + " - lokalizacja jest już dodana do listy.");
                }
                else
                {
                    SelectedNotification.Users.Add(universal, NotificationTarget.Archetype.Lockation);
                    RefreshNotificationTargets();
                }
            }
        }

        [Command()]
        public void DeleteUser()
        {
            // Exact type match excludes TreeItem subclasses.
            if (SelectedUser != null && SelectedUser.GetType() == typeof(TreeItem))
            {
                // Group rows carry negative Ids (-1, -2, -3) and cannot be removed. Only target
                // rows with positive Ids pass this check.
                if (SelectedUser.Id<0) return;
                // Removal is by displayed value together with the type derived from the parent
                // group, so identical text under different groups stays distinct.
                SelectedNotification.Users.Remove(SelectedUser.Value, ParentNo2Archetype());
                RefreshNotificationTargets();
            }
        }

        [Command()]
        public void OpenAttachment(object commandParameter)
        {
            // Accepts either a selection collection, where only its first item is used, or a
            // single attachment. Any other parameter does nothing.
            if (commandParameter is ObservableCollection<object> attachs)
            {
                if (attachs.FirstOrDefault() is NotificationAttachment att)
                {
                    OpenAttachmentLogic(att);
                    return;
                }
            }
            if (commandParameter is NotificationAttachment attachment)
            {
                OpenAttachmentLogic(attachment);
            }
        }

        [Command()]
        public void AddEmail(object parametr)
        {
            // A row under the email group (-2) opens for editing with its address prefilled. Any
            // other row, or no row, starts a new address.
            TreeItem selected = parametr as TreeItem;
            if (selected != null)
                if (selected.Parent != -2) selected = null;
            GetValueViewModel viewModel = new GetValueViewModel() { dialogResult = false, WindowTitle = "Podaj adres", ValueName = "Adres email", Value = selected?.Value ?? "" };
            GetValueView f = new GetValueView(viewModel);            
            f.ShowDialog();

            // Cancel, a non-string value or an empty string adds nothing.
            if ((viewModel.dialogResult) && (viewModel.Value is string))
            {
                if ((viewModel.Value as string) != "")
                {
                    if (SelectedNotification.Users.Contains(viewModel.Value as string, NotificationTarget.Archetype.Email))
                    {
                        InfoView.Show(string.Format("{0} - adres jest już dodany do listy.", viewModel.Value));
                    }
                    else if (!IsValidEmailAddress(viewModel.Value as string))
                    {
                        InfoView.Show(string.Format("{0} - podany adres jest niepoprawny.", viewModel.Value));
                    }
                    else
                    {
                        // When editing, the old address is removed before the new one is added, so
                        // an edit replaces the entry instead of duplicating it.
                        if (selected!=null)SelectedNotification.Users.Remove(selected.Value, NotificationTarget.Archetype.Email);
                        SelectedNotification.Users.Add(viewModel.Value as string, NotificationTarget.Archetype.Email);
                        RefreshNotificationTargets();
                    }
                }
            }
        }

        /// <summary>
        /// Komenda usuwająca załączniki.
        /// </summary>
        /// <param name="commandParameter">Parametr odpowiedzialny za załącznik do usunięcia.</param>
        [Command()]
        public void DeleteAttachment(object commandParameter)
        {
            try
            {
                NotificationAttachment attachment = commandParameter as NotificationAttachment;
                if (attachment != null)
                {
                    // Removes the attachment only from the in-memory list. Save deletes it from
                    // the database by comparing Ids.
                    SelectedNotification.Attachments.Remove(attachment);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }


        [Command()]
        public void CancelEdit()
        {
            // Reports "not saved" with Id 0 and touches no data.
            CloseNotificationAction.Invoke(false,0);
        }
        #endregion
        #region " Private members "

        /// <summary>
        /// Signals invalid input by throwing rather than returning false. The message comes from an
        /// application resource, and Save shows it through ErrorInfoView.
        /// </summary>
        private bool CheckData()
        {
            if (string.IsNullOrWhiteSpace(SelectedNotification.Name)) throw new SmException(Application.Current.FindResource("notificationEmptyName").ToString());

            return true;
        }

        private void SetActivateDeactivate()
        {
            // Raises change notification for both computed visibility properties together.
            this.RaisePropertiesChanged("ActivateVisible", "DeactivateVisible");
        }

        /// <summary>
        /// Rebuilds the recipients tree from scratch. Three fixed group rows have Ids -1 (users),
        /// -2 (emails) and -3 (network locations), each with Parent 0.
        /// </summary>
        private void RefreshNotificationTargets()
        {
            ObservableCollection<TreeItem> usersEmail= new ObservableCollection<TreeItem>()
            { new TreeItem() { Id=-1,Parent=0, Value = "Użytkownicy",Image=new BitmapImage(new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Otwórz_16.png",UriKind.Absolute))}
            , new TreeItem() { Id=-2, Parent = 0, Value = "Adresy email" , Image = new BitmapImage(new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Otwórz_16.png", UriKind.Absolute)) }
            , new TreeItem() { Id = -3 , Parent  = 0, Value = "Lokalizacje sieciowe" , Image = new BitmapImage(new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Otwórz_16.png", UriKind.Absolute)) }
            };
            // Target rows are numbered from 1 in list order, and unknown types still consume a
            // number. For example, [User a, Email b] gives row 1 under -1 and row 2 under -2.
            int i = 1;
            foreach (NotificationTarget item in SelectedNotification.Users)
            {
                switch (item.Type)
                {
                    case NotificationTarget.Archetype.User: usersEmail.Add(new TreeItem() { Id=i , Parent = -1, Value=item.Name ,Image=new BitmapImage(new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/Użytkownik_16.png",UriKind.Absolute))}); break;
                    case NotificationTarget.Archetype.Email: usersEmail.Add(new TreeItem() { Id = i, Parent = -2, Value = item.Name, Image = new BitmapImage(new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/email.png", UriKind.Absolute)) }); break;
                    case NotificationTarget.Archetype.Lockation: usersEmail.Add(new TreeItem() { Id = i, Parent = -3, Value = item.Name, Image = new BitmapImage(new Uri("pack://application:,,,/Weldemex.BI.UserControls;component/Icons/network_folder.png", UriKind.Absolute)) }); break;
                    default: break;
                }
                i+=1;
            }
            // Assigning a new collection raises the property change, so the bound tree reloads.
            UsersEmailLoc= usersEmail;
        }

        /// <summary>
        /// The MailAddress constructor throws for malformed, empty or null input. Any exception is
        /// treated as invalid.
        /// </summary>
        private bool IsValidEmailAddress(string address)
        {
            try
            {
                new MailAddress(address);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Inverse of ReadRecurenceInfo. A day-of-month rule stores the day number, for example 15.
        /// Week-based rules store -1 to -4 for first to fourth and -9 for last.
        /// </summary>
        private void PrepraeMonthlyRecurencePeriodNr()
        {
            SelectedNotification.DelayBetweenPeriods = (short)RecurenceInfo.Periodicity;
            if (RecurenceInfo.WeekOfMonth == WeekOfMonth.None) SelectedNotification.PeriodNr = (short)RecurenceInfo.DayNumber;
            else
            {
                switch (RecurenceInfo.WeekOfMonth)
                {
                    case WeekOfMonth.First: SelectedNotification.PeriodNr = -1; break;
                    case WeekOfMonth.Second: SelectedNotification.PeriodNr = -2; break;
                    case WeekOfMonth.Third: SelectedNotification.PeriodNr = -3; break;
                    case WeekOfMonth.Fourth: SelectedNotification.PeriodNr = -4; break;
                    case WeekOfMonth.Last: SelectedNotification.PeriodNr = -9; break;
                    // An unlisted WeekOfMonth leaves the previous PeriodNr unchanged.
                    default: break;
                }
            }
        }

        /// <summary>
        /// Maps the parent group of the selected tree row back to the target type, using the same
        /// group Ids as RefreshNotificationTargets. Any other parent throws.
        /// </summary>
        private NotificationTarget.Archetype ParentNo2Archetype()
        {
            switch (SelectedUser.Parent)
            {
                case -1: return NotificationTarget.Archetype.User;
                case -2: return NotificationTarget.Archetype.Email;
                case -3: return NotificationTarget.Archetype.Lockation;
                default: throw new ArgumentException("This TreeItem is not actuall notification target.");
            }
        }

        private void OpenAttachmentLogic(NotificationAttachment attachment)
        {
            // Asks for confirmation before the supplied open delegate runs. Only an explicit yes
            // (true) opens the attachment.
            QuestionView qw = new QuestionView("Czy otworzyć \"" + attachment.Name + "\"?");

            bool? d = qw.ShowDialog();
            if (d == true) openAttachment(attachment);
        }
        #endregion
    }
}
