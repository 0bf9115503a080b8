/*
 * Dialog asking for a positive count. value holds the parsed number after OK and 0 after Cancel.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;

namespace Weldemex.BI.Adhoc.View
{
    /// <summary>Okno z liczbą wartości pola (wierszy lub kolumn) do pokazania; 0 gdy anulowano.</summary>
    public partial class FilterRowCount : DXWindow
    {
        public int value;

        public FilterRowCount()
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = OwnerWindow.Current;
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Text that fails to parse, or a number of 0 or less such as -3, keeps the window open
            // with a message.
            if (int.TryParse(tbValue.Text, out value) && value > 0)
                Close();
            else
                InfoView.Show("Podaj liczbę większą od zera.");
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            value = 0;
            Close();
        }
    }
}
