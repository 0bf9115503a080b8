using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using System;
using System.Windows;
using System.Windows.Input;

namespace Weldemex.BI.UserControls.Addons
{
    /// <summary>
    /// Logika interakcji dla Calc.xaml
    /// </summary>
    public partial class Calc : DXWindow
    {
        // kalkulator
        private ICalculatorViewOwner kalkulator;

        // The standard view.
        private CalculatorStandardView kalk;

        public Calc()
        {
            InitializeComponent();
            kalkulator = clcKalkulator;
            // kalk is the view that BetterCalculator cast in its constructor; display changes
            // below go through it.
            kalk = clcKalkulator.GetBCView();

        }

        /// <summary>
        /// MouseDown - event handler for titlebar
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only for the left button, because WPF's DragMove throws when the
            // left mouse button is not pressed.
            if (e.ChangedButton == MouseButton.Left)
                DragMove();
        }

        /// <summary>
        /// Button click - event handler for closing the Window
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// valueClicked - receives selected numeric object
        /// Modifies the Calculator View: DisplayValue, DisplayText
        /// </summary>
        public void valueClicked(Object selected, Object eSent)
        {
            MouseButtonEventArgs e = eSent as MouseButtonEventArgs;

            // Only a boxed double is accepted; null, int or any other value leaves the display
            // unchanged.
            if (selected != null && selected is double)
            {

                double aDouble = (double)selected;
                // Set the control display
                kalk.DisplayValue = (decimal)aDouble;
                kalk.DisplayText = aDouble.ToString();
                // If the last operation button ID is 20 or more, the C button is processed after
                // the new value is shown.
                int typeID = (int)kalk.LastOperationButtonID;
                if (typeID >= 20)
                    kalk.ProcessButtonClick(CalculatorStandardView.ButtonType.ButtonC);
            }
        }
    }
}
