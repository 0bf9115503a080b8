/*
 * Hosts the login window: the constructor builds a LoginViewModel and passes it SetDialogResult as
 * a callback, so the view model can close the dialog by setting its own dialogResult. Once loaded,
 * the window hands off to Main.InitLoginView. The code-behind also swaps the masked and plain-text
 * password boxes, and shows a server-change control over the form, re-reading the server address
 * when that control reports true.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Xpf.Editors;
using Weldemex.BI.Data.Danefirmowe.Entities;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using Weldemex.BI.ViewModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Class representing logon view
    /// </summary>
    public partial class LoginView : Window
    {
        #region Special and public fieldsfff

        private LoginViewModel viewModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Class constructor
        /// </summary>
        public LoginView()
        {
            Log.Trace("Okno logowania.");
            InitializeComponent();

            OwnerWindow.Current = this;

            // The same instance is kept in viewModel because SetDialogResult later reads its
            // dialogResult field.
            DataContext = viewModel = new LoginViewModel(SetDialogResult);
            this.Loaded += LoginView_Loaded;
        }

        private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on Loaded rather than in the constructor, so the window's controls already
            // exist.
            Main.InitLoginView();
        }
        #endregion

        #region Event functions

        private void SetDialogResult()
        {
            // Setting DialogResult on a window shown with ShowDialog closes it, so calling this
            // callback ends the login dialog.
            this.DialogResult = viewModel.dialogResult;
        }

        private void Zamknij_Click(object sender, RoutedEventArgs e)
        {
            Log.Trace("Zamykanie okna logowania.");
            this.Close();
        }

        /// <inheritdoc />
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is pressed, hence the check.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }

            base.OnMouseDown(e);
        }

        private void View_pass_Click(object sender, RoutedEventArgs e)
        {
            // Hide_pass_Click reverses all four settings, so exactly one box of each pair is
            // visible at a time.
            this.tbHidePass.Visibility = System.Windows.Visibility.Visible;
            this.tbViewPass.Visibility = System.Windows.Visibility.Hidden;
            this.PasswordShowChar.Visibility = System.Windows.Visibility.Visible;
            this.Password.Visibility = System.Windows.Visibility.Hidden;
        }

        private void Hide_pass_Click(object sender, RoutedEventArgs e)
        {
            this.tbHidePass.Visibility = System.Windows.Visibility.Hidden;
            this.tbViewPass.Visibility = System.Windows.Visibility.Visible;
            this.PasswordShowChar.Visibility = System.Windows.Visibility.Hidden;
            this.Password.Visibility = System.Windows.Visibility.Visible;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ChangeAppServerUC uC = new ChangeAppServerUC();
            uC.Close += Change_Close;
            // The control covers the grid until its Close event fires.
            MainGrid.Children.Add(uC);
            this.Title = "Zmiana serwera";
        }
        private void Change_Close(object sender, bool e)
        {
            (sender as ChangeAppServerUC).Close -= Change_Close;
            if (e)
                viewModel.ServerApp = LocalInfo.GetAppServer();
            this.MainGrid.Children.Remove((sender as ChangeAppServerUC));
            this.Title = "Logowanie";
        }

        private void Grid_KeyDown(object sender, KeyEventArgs e)
        {
        }

        #endregion

    }
}
