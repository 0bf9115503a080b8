/*
 * Extends the DevExpress grid so that it follows another grid, the MirrorGrid, in one direction.
 * The mirror's vertical and horizontal scroll offsets, current column and focused row are copied
 * into this grid. Each grid's internal data presenter is found by name in its visual tree once it
 * is loaded. The mirror's events are subscribed only after its presenter has been found.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Weldemex.BI.UserControls
{
    public class GridControlEx : GridControl
    {
        /// <summary>
        /// Found in OnLoaded and moved to the mirror's offsets in MirrorGridScrollChanged.
        /// </summary>
        private IScrollInfo dataPresenter;

        private IScrollInfo mirrorGridDataPresenter;

        /// <summary>
        /// The change callback casts the sender back to GridControlEx and hands the change to the
        /// instance method.
        /// </summary>
        public static readonly DependencyProperty MirrorGridProperty =
                  DependencyProperty.Register("MirrorGrid", typeof(GridControlEx), typeof(GridControlEx),
                                             new PropertyMetadata(null, (s, e) => ((GridControlEx)s).OnMirrorGridPropertyChanged(s, e)));

        public GridControlEx MirrorGrid
        {
            get
            {
                return (GridControlEx)GetValue(MirrorGridProperty);
            }
            set
            {
                SetValue(MirrorGridProperty, value);
            }
        }

        private void OnMirrorGridPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            MirrorGrid = e.NewValue as GridControlEx;
            if (MirrorGrid == null)
                return;
            // A mirror that is not yet loaded may have no data presenter in its visual tree, so
            // the lookup and subscription wait for its Loaded event.
            if (MirrorGrid.IsLoaded)
            {
                mirrorGridDataPresenter = GetDataPresenter(MirrorGrid);
                SubscribeEvents();
            }
            else
                MirrorGrid.Loaded += MirrorGrid_Loaded;
        }

        private void MirrorGrid_Loaded(object sender, RoutedEventArgs e)
        {
            mirrorGridDataPresenter = GetDataPresenter(MirrorGrid);
            SubscribeEvents();
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);
            dataPresenter = GetDataPresenter(this);
        }

        protected virtual void SubscribeEvents()
        {
            if (MirrorGrid == null)
                return;
            mirrorGridDataPresenter.ScrollOwner.ScrollChanged += MirrorGridScrollChanged;
            MirrorGrid.CurrentColumnChanged += MirrorGridCurrentColumnChanged;
            MirrorGrid.View.FocusedRowHandleChanged += MirrorGridViewFocusedRowHandleChanged;
        }

        private void MirrorGridViewFocusedRowHandleChanged(object sender, FocusedRowHandleChangedEventArgs e)
        {
            // The row handle is copied as a number, so the same row is focused only while both
            // grids hold their rows in the same order.
            View.FocusedRowHandle = MirrorGrid.View.FocusedRowHandle;
        }

        private void MirrorGridCurrentColumnChanged(object sender, CurrentColumnChangedEventArgs e)
        {
            // Columns are matched by FieldName. For example, when the mirror moves to a column
            // bound to "Price", this grid selects its own "Price" column.
            if (e.NewColumn != null)
                CurrentColumn = Columns[((ColumnBase)e.NewColumn).FieldName];
        }

        private void MirrorGridScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            dataPresenter.SetVerticalOffset(mirrorGridDataPresenter.VerticalOffset);
            dataPresenter.SetHorizontalOffset(mirrorGridDataPresenter.HorizontalOffset);
        }

        private DataPresenter GetDataPresenter(FrameworkElement rootElement)
        {
            // Gives null when no element named "dataPresenter" exists or when that element is not
            // a DataPresenter.
            return LayoutHelper.FindElementByName(rootElement, "dataPresenter") as DataPresenter;
        }
    }
}
