/*
 * Window for editing measure formats on a pivot grid, backed by MeasureFormatViewModel. The view
 * model receives this window's Close(bool, list) overload as its completion callback. When called,
 * it stores the resulting format list in MeasuresFormat before setting DialogResult, so callers
 * can read the list after ShowDialog returns. The two-argument constructor opens the window with
 * no preselected field.
 */
using System.Collections.Generic;
using System.Windows;
using Weldemex.BI.Framework;
using Weldemex.BI.Adhoc.ViewModel;
using Weldemex.BI.UserControls;

namespace Weldemex.BI.Adhoc.View
{
    using DevExpress.Xpf.PivotGrid;
    using System.Windows.Controls;
    using System.Windows.Documents;

    /// <summary>
    /// Interaction logic for MeasureFormatView.xaml
    /// </summary>
    public partial class MeasureFormatView : DevExpress.Xpf.Core.DXWindow
    {
        internal MeasureFormatViewModel ViewModel { get; }
        public List<CustomFieldFormat> MeasuresFormat { get; internal set; }

        public MeasureFormatView(PivotGridControl pivotGrid, ICollection<CustomFieldFormat> formatFields, PivotGridField selectedField)
        {
            InitializeComponent();
            DataContext = ViewModel = new MeasureFormatViewModel(pivotGrid, formatFields, selectedField, Close);
        }

        public MeasureFormatView(PivotGridControl pivotGrid, ICollection<CustomFieldFormat> formatFields):this(pivotGrid,formatFields,null)
        {
        }

        /// <summary>
        /// This two-argument Close differs from Window.Close by signature. The final call inside it
        /// is the window's own parameterless Close.
        /// </summary>
        private void Close(bool result, List<CustomFieldFormat> list)
        {
            MeasuresFormat = list;
            DialogResult = result;
            Close();
        }
    }
}
