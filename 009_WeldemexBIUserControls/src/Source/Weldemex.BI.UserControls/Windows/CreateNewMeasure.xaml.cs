/*
 * A dialog that shows a measure's name and asks the user to pick one time-dimension field from a
 * list; the choice is returned through TimeDimmensionFieldName and DialogResult.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Interaction logic for CreateNewMeasure.xaml
    /// </summary>
    public partial class CreateNewMeasure : DXWindow
    {
        public CustomPivotField TimeDimmensionFieldName { get; set; }
        /// <summary>
        /// Measure and TimeDimmensionList must not be null. An empty list leaves nothing
        /// preselected, so OK then closes without a true result.
        /// </summary>
        public CreateNewMeasure(CustomPivotField Measure, List<CustomPivotField> TimeDimmensionList, string title)
        {
            this.InitializeComponent();
            this.Title = title;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.cbTimeDim.ItemsSource = TimeDimmensionList;
            this.cbTimeDim.DisplayMember = "DisplayName";
            this.cbMeasure.Text = Measure.DisplayName;
            this.cbTimeDim.SelectedItem = TimeDimmensionList.FirstOrDefault();
        }

        /// <summary>
        /// Sets DialogResult to true only when a CustomPivotField is selected, which requires the
        /// window to have been opened with ShowDialog. Otherwise it just closes, and the caller
        /// sees no true result.
        /// </summary>
        private void SimpleButton_Click(Object sender, RoutedEventArgs e)
        {
            this.TimeDimmensionFieldName = this.cbTimeDim.SelectedItem as CustomPivotField;
            if (TimeDimmensionFieldName != null)
                this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(Object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
