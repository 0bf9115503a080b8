/*
 * Window for sharing one data source. It binds a ShareDataSourceViewModel built from that source
 * and from this window's Close method, so the view model can close the window. Both grid menu
 * handlers are empty.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Data.View
{
    public partial class ShareDataSurceView : DXWindow
    {
        public ShareDataSurceView(DataSource ds)
        {
            InitializeComponent();
            DataContext = new ShareDataSourceViewModel(ds, Close);
        }

        private void TableView_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        private void TableView_ShowGridMenu(object sender, DevExpress.Xpf.Grid.GridMenuEventArgs e)
        {
        }
    }
}
