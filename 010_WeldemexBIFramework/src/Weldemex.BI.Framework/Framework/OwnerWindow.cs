/*
 * Remembers one window for use as an owner, reporting it only while it is loaded.
 */
using System.Windows;

namespace Weldemex.BI.Framework
{
    public class OwnerWindow
    {
        private static Window current;

        public static Window Current
        {
            get
            {
                // Yields null when nothing is stored or the stored window is not loaded, for
                // example after it closes.
                return current?.IsLoaded == true ? current : null;
            }
            set { current = value; }
        }
    }
}
