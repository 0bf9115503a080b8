/*
 * Declares what callers need from the main menu window, including its ready and loaded events;
 * ReadyToShow uses the usual sender and arguments shape.
 */
using System;
using System.Windows;

namespace Weldemex.BI
{
    public interface IMainMenuView
    {
        event ReadyToShowDelegate ReadyToShow;
        event RoutedEventHandler Loaded;
        void Focus();
        void ShowLoginView();
        void Activate();
        void OpenAttachedDocument(Data.Model.NotificationAttachment attachment);
        void Show();
        void SetServerAppUrl();
    }

    public delegate void ReadyToShowDelegate(object sender, EventArgs args);
}
