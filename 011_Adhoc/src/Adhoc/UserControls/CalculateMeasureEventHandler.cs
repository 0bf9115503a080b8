/*
 * Declares the handler type for events that pass CalculateMeasureEventArgs.
 */
using System.Windows;
using DevExpress.Xpf.ExpressionEditor;
using System.Windows.Controls;
using DevExpress.Xpf.PivotGrid;

namespace Weldemex.BI.Adhoc.UserControls {
    public delegate void CalculateMeasureEventHandler(object sender, CalculateMeasureEventArgs e);
}
