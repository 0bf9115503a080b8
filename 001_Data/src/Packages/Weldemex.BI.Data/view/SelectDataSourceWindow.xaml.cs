/*
 * Lets the user pick a data source; SourceListViewModel calls back to set DialogResult and close,
 * and SelectedDataSource then reads the choice.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Data {
    public partial class SelectDataSourceWindow : DXWindow {
        private readonly SourceListViewModel mainWindowViewModel;

        public SelectDataSourceWindow() {
            InitializeComponent();
            this.DataContext = this.sourceList.DataContext = this.mainWindowViewModel = new SourceListViewModel(Close, this);
        }

        /// <summary>
        /// Callback overload for the view model; the inner Close() is Window.Close.
        /// </summary>
        private void Close(bool obj) {
            this.DialogResult = obj;
            Close();
        }

        public DataSource SelectedDataSource => this.mainWindowViewModel?.SelectedDataSource;
    }
}
