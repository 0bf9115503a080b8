/*
 * Dialog window that hosts the server address control. The control's Close event sets DialogResult
 * to its bool and closes the window, so true means a new address was saved.
 */
using System.Windows;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Interaction logic for ChangeAppServer.xaml
    /// </summary>
    public partial class ChangeAppServer : Window
    {
        public ChangeAppServer()
        {
            Framework.Log.Trace("Okno zmiany serwera.");
            InitializeComponent();
        }

        private void ChangeAppServerUC_Close(object sender, bool e)
        {
            DialogResult = e;
            Close();
        }
    }
}
