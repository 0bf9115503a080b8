/*
 * Service login dialog model. Ok signs in to the application server as the fixed service account
 * with the entered password. It sets dialogResult to whether the returned permissions include
 * AD_ADMIN, then closes through CloseAction. Close sets false and closes.
 */
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Service;
using Weldemex.BI.UserControls;
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Weldemex.BI.ViewModel
{
    /// <summary>
    /// Logowanie serwisowe: hasło konta serwisowego sprawdza serwer aplikacji.
    /// </summary>
    public class AdminLoginViewModel : INotifyPropertyChanged
    {
        private const string ServiceUser = "ellatro";
        private string password;

        /// <summary>
        /// Stays false unless a sign-in succeeded with AD_ADMIN.
        /// </summary>
        public bool dialogResult = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Password"));
            }
        }

        public ICommand OkCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public Action CloseAction { get; set; }

        public AdminLoginViewModel()
        {
            OkCommand = new RelayCommand(new Action<object>(Ok));
            CloseCommand = new RelayCommand(new Action<object>(Close));
        }

        private void Ok(object obj)
        {
            try
            {
                var response = PermissionService.SignIn(ServiceUser, Password);
                // A successful sign-in without AD_ADMIN still closes the dialog, with false.
                dialogResult = response.Permissions.Contains(nameof(SymbolType.AD_ADMIN));
                CloseAction?.Invoke();
            }
            catch (Exception ex)
            {
                // A failed sign-in shows the error and keeps the dialog open; dialogResult keeps
                // its previous value.
                ErrorInfoView.Show(ex);
            }
        }

        private void Close(object obj)
        {
            dialogResult = false;
            // CloseAction may be null, in which case only the result is reset.
            CloseAction?.Invoke();
        }
    }
}
