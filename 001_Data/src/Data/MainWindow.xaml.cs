/*
 * Shows a window for picking a data source. The view model gets a callback that sets DialogResult
 * and closes the window. The caller then reads SelectedDataSource to get the choice.
 */
#region

using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.View;
using ViewModel;

#endregion

namespace Weldemex.BI.Data {
    public partial class MainWindow : DXWindow {
        private readonly SourceListViewModel mainWindowViewModel;

        public MainWindow() {
            InitializeComponent();
            // One view model serves as DataContext for both the window and sourceList. Close here
            // resolves to the bool overload below, not Window.Close.
            sourceList.DataContext = DataContext = mainWindowViewModel = new SourceListViewModel(Close, this);
        }

        private void Close(bool obj) {
            DialogResult = obj;
            Close();
        }

        /// <summary>
        /// Returns null if the view model is absent.
        /// </summary>
        public DataSource SelectedDataSource => mainWindowViewModel?.SelectedDataSource;
    }
}
