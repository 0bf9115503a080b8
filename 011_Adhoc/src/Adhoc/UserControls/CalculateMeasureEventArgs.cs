using System;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Adhoc.UserControls
{
    /// <summary>
    /// Arguments fir form calculation miary
    /// </summary>
    public class CalculateMeasureEventArgs : EventArgs
    {
        /// <summary>
        /// CustomCalculate miary
        /// </summary>
        public CustomPivotField field;

        /// <summary>
        /// Event after calculate mesure
        /// </summary>
        /// <param name="field">calclate pivote field</param>
        public CalculateMeasureEventArgs(CustomPivotField field)
        {
            // Null is stored unchanged here, so handlers should check field before use.
            this.field = field;
        }
    }
}
