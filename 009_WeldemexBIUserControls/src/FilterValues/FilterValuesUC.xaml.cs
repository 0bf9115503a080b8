/*
 * Hosts a DevExpress grid shown through a tree list view for filter values. The control exposes
 * CustomItemSource as a bindable dependency property, refits its column widths whenever the grid's
 * items source changes, and forwards cell edits to whatever handler the host puts in
 * CellValueChanged.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Interaction logic for FilterValuesUC.xaml
    /// </summary>
    public partial class FilterValuesUC : UserControl
    {
        public FilterValuesUC()
        {
            InitializeComponent();            
        }

        public static readonly DependencyProperty CustomItemSourceProperty = DependencyProperty.Register("CustomItemSource", typeof(IEnumerable), typeof(FilterValuesUC));
        /// <summary>
        /// This is a plain public delegate field, not an event, so hosts assign it directly; it
        /// stays null until they do.
        /// </summary>
        public TreeListCellValueChangedEventHandler CellValueChanged;

        public IEnumerable CustomItemSource
        {
            get { return (IEnumerable)GetValue(CustomItemSourceProperty); }
            set { SetValue(CustomItemSourceProperty, value); }
        }       

        private void TreeListView_CellValueChanged(object sender, TreeListCellValueChangedEventArgs e)
        {           
            // The null check skips forwarding when no handler is set; sender and arguments are
            // passed on unchanged.
            if (CellValueChanged != null) CellValueChanged(sender, e);
        }              

        private void gridControl_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {             
            // Columns are re-fitted to the new rows each time the source is swapped.
            treeListView.BestFitColumns();
        }
    }
}
