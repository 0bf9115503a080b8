/*
 * Hosts the notification edit dialog: the given view model becomes the DataContext and gets a
 * reference to the window, and its close callback hands the outcome back to the window.
 */
using DevExpress.Xpf.Core;
using System.Windows;

namespace Weldemex.BI.Notifications
{
    /// <summary>
    /// Interaction logic for NotificationEditView.xaml
    /// </summary>
    public partial class NotificationEditView : DXWindow
    {
        private readonly NotificationEditViewModel viewModel;

        public bool Result { get; set; }
        public int Id { get; set; }

        public NotificationEditView(NotificationEditViewModel vm)
        {
            InitializeComponent();
            DataContext = viewModel = vm;
            vm.Window = this;
            // The callback stores the result flag and notification id on the window before closing
            // it, so a Closed handler can read both.
            viewModel.CloseNotificationAction = (bool result, int id) =>
            {
                Result = result;
                Id = id;
                Close();
            };
        }
    }
}
