using System;
using System.Windows;
using System.Windows.Threading;
using Weldemex.BI.Framework;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Wskaźnik zajętości na czas akcji. Akcja biegnie w wątku interfejsu (tworzy okna i kontrolki);
    /// callback dostaje wyjątek lub null, bez callbacku wyjątek idzie dalej.
    /// </summary>
    public partial class ShowWaitingRings : Window
    {
        public ShowWaitingRings()
        {
            InitializeComponent();
        }

        public static void Show(Action action) => Show(action, null);

        public static void Show(Action action, Action<Exception> callback)
        {
            var rings = new ShowWaitingRings { Owner = OwnerWindow.Current };
            rings.Show();
            rings.Dispatcher.Invoke(() => { }, DispatcherPriority.Render);
            Exception error = null;
            try
            {
                action();
            }
            catch (Exception ex) when (callback != null)
            {
                error = ex;
            }
            finally
            {
                rings.Close();
            }
            callback?.Invoke(error);
        }
    }
}
