using System;
using System.Windows;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Komunikat o błędzie. Show(null) nic nie pokazuje: wywołania zwrotne przekazują wyjątek lub null.
    /// </summary>
    public static class ErrorInfoView
    {
        public static void Show(Exception exception)
        {
            if (exception != null)
                Show(exception.Message);
        }

        public static void Show(Exception exception, string message)
        {
            if (exception != null)
                Show(message + Environment.NewLine + exception.Message);
        }

        public static void Show(string message) => Show(message, null);

        public static void Show(string message, Window owner) => InfoView.Open("Błąd", message, null, owner);
    }
}
