/*
 * Window hosting CalculatedMeasureViewModel for a pivot grid. The one-argument constructor creates
 * a new calculated measure and the second edits an existing field. The view model closes the
 * window through CloseAction. OnClosing then copies the view model's dialogResult into
 * DialogResult, so ShowDialog returns the outcome the view model chose.
 */
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Adhoc.ViewModel;

namespace Weldemex.BI.Adhoc.View
{
    using DevExpress.Xpf.Core;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for CalculatedMeasureView.xaml
    /// </summary>
    public partial class CalculatedMeasureView : DXWindow
    {
        private CalculatedMeasureViewModel viewModel;

        public CalculatedMeasureView(IPivotGridUC pivot)
        {
            InitializeComponent();
            this.viewModel = new CalculatedMeasureViewModel(pivot);
            this.DataContext = viewModel;
            this.viewModel.CloseAction = Close;
        }

        public CalculatedMeasureView(IPivotGridUC pivot, PivotGridField field)
        {
            InitializeComponent();
            this.viewModel = new CalculatedMeasureViewModel(field, pivot);
            this.DataContext = viewModel;
            this.viewModel.CloseAction = Close;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // This runs on every close path, including the window's own close button, so
            // DialogResult always reflects the view model's field.
            DialogResult = viewModel.dialogResult;
            base.OnClosing(e);
        }
    }
}
