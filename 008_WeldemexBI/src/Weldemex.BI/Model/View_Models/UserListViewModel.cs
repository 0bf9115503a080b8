/*
 * Shows the user list loaded from DataService so users can be picked, and checks the chosen users'
 * email addresses when the selection is confirmed. The outcome reaches the owner through
 * dialogResult, followed by CloseAction.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Grid;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.Helper;
using Weldemex.BI.UserControls;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using DevExpress.Mvvm.DataAnnotations;
using Weldemex.BI.Data.Model.DTO;

namespace Weldemex.BI.ViewModel
{ 
    public class UserListViewModel : ViewModelBase
    {
        public bool dialogResult;
        public User SelectedUser { get => GetValue<User>(); set => SetValue(value); }
        /// <summary>
        /// Not stored on the view model; each read and write goes straight to the persisted user
        /// setting.
        /// </summary>
        internal bool Sort { get => UserSettingsService.GetSortUsersUserSettings(); set => UserSettingsService.SetSortUsersUserSettings(value); }

        public User EditUser { get => GetValue<User>(); set => SetValue(value); }
        public string Icon { get => GetValue<string>(); set => SetValue(value); }
        public object WindowTitle { get => GetValue<object>(); set => SetValue(value); }
        public ObservableCollection<User> UsersCollection { get => GetValue<ObservableCollection<User>>(); set => SetValue(value); }
        public List<object> SelectedUsersCollection { get; set; }
        public Action CloseAction { get; set; }
        public Action CloseUserAction { get; set; }

        public UserListViewModel()
        {
            UsersCollection = new ObservableCollection<User>(DataService.GetUsers());
            SelectedUsersCollection = new List<object>();
        }

        [Command]
        public void Select(object a)
        {
            string errorLog = "";
             // With several users selected, users without a valid email are reported together, but
             // the selection is still accepted. For example, three selected users, two without an
             // email, give a two-line message and dialogResult true.
             if (SelectedUsersCollection.Count > 1)
            {
                foreach (var item in SelectedUsersCollection)
                {
                    // The list is typed object, so each entry is cast, and a non-User entry throws
                    // InvalidCastException.
                    User user = (User)item;
                    if (!Validator.IsValidEmail(user.Email))
                    {
                        errorLog += user.UserName + " - " + Main.Current.FindResource("userNoEmail").ToString() + "\r\n";
                    }
                }
                if (!string.IsNullOrEmpty(errorLog))
                {
                    ErrorInfoView.Show(errorLog);

                }
                dialogResult = true;
                CloseAction.Invoke();
            }
            else
            {
                // A single selection is read from SelectedUser rather than from the list. An
                // invalid email rejects it with dialogResult false.
                if (!Validator.IsValidEmail(SelectedUser.Email))
                {
                    errorLog += SelectedUser.UserName + " - " + Main.Current.FindResource("userNoEmail").ToString() + "\r\n";
                    ErrorInfoView.Show(errorLog);
                    dialogResult = false;
                }
                else {
                    dialogResult = true;
                }

                CloseAction.Invoke();
            }
        }

        /// <summary>
        /// DevExpress pairs this with the generated Select command by name, which disables the
        /// command while no user is passed as the parameter.
        /// </summary>
        public bool CanSelect(object user)
        {
            return (user != null);
        }

        [Command]
        public void Close()
        {
            dialogResult = false;
            CloseAction.Invoke();
        }
    }
}
