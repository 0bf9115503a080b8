using DevExpress.Xpf.Editors;

namespace Weldemex.BI.UserControls.Addons
{
    /// <summary>
    /// SomeBetterCalculator - exposes a standard inner view
    /// </summary>
    public class BetterCalculator : DevExpress.Xpf.Editors.Calculator
    {
        // We need access to this class.
        private CalculatorStandardView ViewBC;

        /// <summary>
        /// Constructor: cast the inner View as a Standard View
        /// </summary>
        public BetterCalculator()
        {
            // Perform the explicit conversion
            // Potential risk of failure at runtime
            ViewBC = (CalculatorStandardView)View;
        }

        /// <summary>
        /// Getter for returning that Standard View
        /// </summary>
        /// <returns>An exposed CalculatorStandardView</returns>
        public CalculatorStandardView GetBCView()
        {
            // This returns the view captured in the constructor. If View is replaced later, the
            // caller still gets the earlier instance.
            return ViewBC;
        }
    }
}
