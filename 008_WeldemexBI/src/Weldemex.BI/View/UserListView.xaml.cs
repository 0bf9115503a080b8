/*
 * Hands the grid the view model's SelectedUsersCollection as its selection, so picking users in
 * the grid changes that collection. The view model closes the window through CloseAction.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.ViewModel;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Wybór użytkowników (adresatów powiadomienia).
    /// </summary>
    public partial class UserListView : DXWindow
    {
        public UserListView(UserListViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            grid.SelectedItems = viewModel.SelectedUsersCollection;
            viewModel.CloseAction = Close;
        }
    }
}
