/*
 * Hosts an editable list of strings. The constructor wraps the given strings in a SampleSource
 * that serves as DataContext, and each button handler appends an empty ValueObject row to its
 * observable collection. Code in the same assembly reads the edited strings back through
 * Items.Values.
 */
using DevExpress.Xpf.Grid;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Adhoc.View
{
    /// <summary>
    /// Interaction logic for ValueListUC.xaml
    /// </summary>
    public partial class ValueListUC : UserControl
    {
        internal readonly SampleSource Items;

        public ValueListUC(System.Collections.Generic.IEnumerable<string> items)
        {
            InitializeComponent();
            this.Items = new SampleSource(items);
            this.DataContext = Items;
        }

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            Items.AvailableValues.Add(new ValueObject());
        }

        private void SimpleButton_Click_1(object sender, RoutedEventArgs e)
        {
            Items.AvailableValues.Add(new ValueObject());
        }
    }

    internal class ValueObject
    {
        public string Value { get; set; }
    }

    internal class SampleSource
    {
        public ObservableCollection<ValueObject> AvailableValues { get; set; }

        /// <summary>
        /// Builds a new list on each read, so the result is a snapshot. Rows that were added but
        /// never filled in give null entries.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> Values { get => AvailableValues.Select(x => x.Value).ToList(); }

        public SampleSource(System.Collections.Generic.IEnumerable<string> items)
        {
            AvailableValues = new ObservableCollection<ValueObject>();
            // A null input gives an empty collection.
            if (items != null)
            {
                foreach (string item in items)
                    AvailableValues.Add(new ValueObject() { Value = item });
            }
        }
    }
}
