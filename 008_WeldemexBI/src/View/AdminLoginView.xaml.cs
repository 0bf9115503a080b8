/*
 * Code-behind for the service login window. The injected view model becomes the DataContext and
 * receives the window's Close as its close action. Enter runs the view model's OK command, and two
 * click handlers switch the password between masked and visible.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.ViewModel;
using System.Windows;
using System.Windows.Input;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Interaction logic for AdminLoginView.xaml
    /// </summary>
    public partial class AdminLoginView : DXWindow
    {
        private AdminLoginViewModel viewModel;
        public AdminLoginView()
        {
            Framework.Log.Trace("Okno logowania serwisowego.");
            InitializeComponent();
        }

        /// <summary>
        /// OnKeyDown relies on the view model set here, so the window has to be built through this
        /// constructor for Enter to work. The password box gets focus once the view model is
        /// attached.
        /// </summary>
        public AdminLoginView(AdminLoginViewModel viewModel) : this()
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            viewModel.CloseAction = new System.Action(Close);
            Password.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            // Return is handled after the base handler runs, and it executes OkCommand with a null
            // parameter.
            if (e.Key == Key.Return)
            {
                viewModel.OkCommand.Execute(null);
            }
        }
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
    }
}
