/*
 * Adds a disposable notification-suspension scope to disposable, change-notifying view models.
 */
using Weldemex.Util;
using System;
using System.ComponentModel;

namespace Weldemex.BI.Framework
{
    public interface IViewModel : IDisposable, INotifyPropertyChanged
    {
        IDisposable SuspendNotifications();
    }
}
