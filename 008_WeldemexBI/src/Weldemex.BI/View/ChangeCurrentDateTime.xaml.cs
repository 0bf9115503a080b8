/*
 * Dialog window that pre-fills the CurrentDate editor with the given date and time; clicking the
 * button closes it with a true dialog result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Логика взаимодействия для ChangeCurrentDateTime.xaml
    /// </summary>
    public partial class ChangeCurrentDateTime : Window
    {
        public ChangeCurrentDateTime(DateTime dateTime)
        {
            InitializeComponent();

            CurrentDate.EditValue = dateTime;
        }

        private void simpleButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult before closing makes ShowDialog return true instead of false.
            this.DialogResult = true;
            this.Close();
        }
    }
}
