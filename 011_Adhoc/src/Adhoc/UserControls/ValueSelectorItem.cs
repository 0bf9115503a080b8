/*
 * Pairs arbitrary content with a display name for a selector list. Both are dependency properties,
 * so they can be targets of data binding and styling.
 */
using System.Windows;
using DevExpress.Xpf.ExpressionEditor;
using System.ComponentModel;
using System.Windows.Controls;
using DevExpress.Xpf.PivotGrid;

namespace Weldemex.BI.Adhoc.UserControls {
    public class ValueSelectorItem : DependencyObject {
        public object Content {
            get { return (object)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        /// <summary>
        /// Registered without metadata, so Content defaults to null and has no change callback.
        /// </summary>
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ValueSelectorItem));

        public string DisplayName {
            get { return (string)GetValue(DisplayNameProperty); }
            set { SetValue(DisplayNameProperty, value); }
        }
        public static readonly DependencyProperty DisplayNameProperty =
            DependencyProperty.Register("DisplayName", typeof(string), typeof(ValueSelectorItem));
    }
}
