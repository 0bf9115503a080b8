/*
 * Shows a wait cursor, and when a LoadingDecorator is given its splash screen too, from
 * construction until Dispose, as in a using block.
 */
using DevExpress.Xpf.Core;
using System;
using System.Windows.Input;


namespace Weldemex.BI.Adhoc.UserControls
{
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;
        LoadingDecorator decorator;

        public WaitCursor(LoadingDecorator loadingdecorator)
        {
            if (loadingdecorator != null)
            {

                decorator = loadingdecorator;
                decorator.IsSplashScreenShown = true;
            }
            // Saving the current override lets nested instances give back each other's cursor when
            // disposed in reverse order.
            _previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = _previousCursor;
            if (decorator != null)
                decorator.IsSplashScreenShown = false;
        }
    }
}
