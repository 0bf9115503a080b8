/*
 * Hosts the data-source wizard, building a DataSourceViewModel from an optional DataSource plus
 * this window's Close method and showing its WizardControl.
 */
using System.ComponentModel;
using System.Windows;
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Data {

    public partial class WizzardView : DXWindow {
        public DataSourceViewModel DataSourceViewModel; 
        
        public WizzardView(DataSource dataSourceObj = null) {
            InitializeComponent();
            this.DataContext = DataSourceViewModel = new DataSourceViewModel(dataSourceObj, Close);
            // Index 0 places the wizard before the grid's other children.
            grid.Children.Insert(0, DataSourceViewModel.WizardControl);
        }

        protected override void OnClosing(CancelEventArgs e) {
            this.DataSourceViewModel.DetachEvent();
            base.OnClosing(e);
        }
    }
}
