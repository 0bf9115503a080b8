/*
 * Gives view models a do-nothing Dispose and a SuspendNotifications returning null, which using
 * statements accept.
 */
using Weldemex.Util;
using System.ComponentModel;

namespace Weldemex.BI.Framework.DI
{
    public abstract class BaseViewModel : IViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        { }

        public System.IDisposable SuspendNotifications()
        {
            return null;
        }
    }
}
