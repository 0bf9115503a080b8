/*
 * Code-behind for the licence activation dialog. It gives the view model a callback that sets the
 * dialog result and closes the window, swaps the activation label for a demo variant when
 * LocalInfo reports demo mode, and toggles between the masked and the plain-text password fields.
 */
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Framework;
using System.Windows;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Interaction logic for ActavateLicenseView.xaml
    /// </summary>
    public partial class ActavateLicenseView : Window
    {
        public ActavateLicenseView()
        {
            InitializeComponent();
            // The view model closes the window through CloseWindow, so a caller using ShowDialog
            // receives the dialogResult it passes.
            DataContext = new ViewModel.ActavateLicenseViewModel(CloseWindow);
            if (LocalInfo.Demo)
            {
                lbActivate.Visibility = System.Windows.Visibility.Collapsed;
                lbActivateDemo.Visibility = System.Windows.Visibility.Visible;
            }
        }

        public void CloseWindow(bool dialogResult)
        {
            DialogResult = dialogResult;
            Close();
        }


        /// <summary>
        /// Showing the password swaps the masked box for the plain-text one and swaps the eye
        /// buttons with it; Hide_pass_Click reverses both swaps.
        /// </summary>
        private void View_pass_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            tbHidePass.Visibility = Visibility.Visible;
            tbViewPass.Visibility = Visibility.Hidden;

            PasswordShowChar.Visibility = Visibility.Visible;
            Password.Visibility = Visibility.Hidden;
        }

        private void Hide_pass_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            tbHidePass.Visibility = Visibility.Hidden;
            tbViewPass.Visibility = Visibility.Visible;

            PasswordShowChar.Visibility = Visibility.Hidden;
            Password.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closing here sets no DialogResult, so a modal caller gets false.
        /// </summary>
        private void Zamknij_Click(System.Object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }
    }
}
