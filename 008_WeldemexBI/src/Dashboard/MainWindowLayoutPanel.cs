/*
 * Docking panel whose header holds Refresh and Close buttons. A click raises the matching event,
 * and a click with no subscriber does nothing.
 */
using DevExpress.Xpf.Docking;
using System;
using System.Windows.Controls;

namespace Weldemex.BI.Dashboard
{
    /// <summary>
    /// Panel przeglądarki w głównym oknie, z przyciskami Odśwież i Zamknij w nagłówku.
    /// </summary>
    public class MainWindowLayoutPanel : LayoutPanel
    {
        public event Action Close;
        public event Action Refresh;

        public MainWindowLayoutPanel()
        {
            var refresh = new Button() { Content = "Odśwież", Margin = new System.Windows.Thickness(2, 0, 2, 0) };
            refresh.Click += (s, e) => Refresh?.Invoke();
            var close = new Button() { Content = "Zamknij", Margin = new System.Windows.Thickness(2, 0, 2, 0) };
            close.Click += (s, e) => Close?.Invoke();
            // ControlBoxContent places the two buttons side by side in the panel's header, each
            // with a small horizontal margin.
            ControlBoxContent = new StackPanel() { Orientation = Orientation.Horizontal, Children = { refresh, close } };
        }
    }
}
