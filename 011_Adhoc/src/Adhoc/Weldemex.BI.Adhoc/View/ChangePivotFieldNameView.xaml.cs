/*
 * Dialog for renaming a pivot grid field by editing an alias kept in a shared list of
 * CustomFieldFormat entries. The constructor looks up the entry for the field. If none exists, it
 * adds a new one to the caller's collection right away, so the entry stays there even when the
 * dialog is closed without confirming. Confirming writes the text box into the entry's Alias and
 * rebuilds the field caption from that entry.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;

namespace Weldemex.BI.Adhoc.View
{
    /// <inheritdoc cref="Window" />
    /// <summary>Logika interakcji dla klasy ChangePivotFieldNameView.xaml</summary>
    public partial class ChangePivotFieldNameView : Window
    {
        private readonly PivotGridField field;
        private readonly CustomFieldFormat format;

        public ChangePivotFieldNameView(PivotGridField field, ObservableCollection<CustomFieldFormat> formatFields)
        {
            InitializeComponent();
            // An entry matches only when both the field name and the summary display type agree,
            // with the type compared by its enum name as a string. The same source field shown
            // with two summary display types therefore keeps two separate aliases.
            format = formatFields.FirstOrDefault(x => x.FieldName == field.FieldName && field.SummaryDisplayType.ToString() == x.SummaryDisplayType);
            if (format == null)
                formatFields.Add(format = new CustomFieldFormat(field));
            this.field = field;
            tbCaption.Text = format.Alias;
            lbDataSourceName.Content = field.FieldName;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // CenterOwner placement depends on this owner, which comes from OwnerWindow.Current.
            Owner = OwnerWindow.Current;
        }

        /// <summary>Zamknij</summary>
        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>Zatwierdź</summary>
        private void SimpleButton_Click_1(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(lbDataSourceName.Content?.ToString()))
            {
                InfoView.Show("Nazwa jest wymagana.");
            }
            else
            {
                format.Alias = tbCaption.Text;
                // The caption is computed by the entry after Alias is updated, so these two steps
                // must stay in this order.
                field.Caption = format.GetFieldCaption();
                Close();
            }
        }
    }
}
