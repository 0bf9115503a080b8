/*
 * Hosting window that makes a MainWindowUC its whole content and exposes a static ERP connection
 * string with a built-in default. The static field is written by MainWindowUC's two-argument
 * constructor, not by this class.
 */
using DevExpress.Spreadsheet;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.ViewModel;
using Weldemex.BI.UserControls;

namespace Weldemex.BI.Spreadsheet.View
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DevExpress.Xpf.Core.DXWindow
    {
        public static string erpConnStrDBMS = "";
        public MainWindowUC view;

        public MainWindow(string erpConnStrDBMS)
        {
            InitializeComponent();
            this.Content = view = new MainWindowUC(erpConnStrDBMS, null);
        }

        /// <summary>
        /// Returns the stored string when it has non-whitespace text. Otherwise it builds a SQL
        /// Server connection string with multiple active result sets and SQL authentication.
        /// </summary>
        public static string ErpConnStrDBMS
        {
            get
            {

                if (string.IsNullOrWhiteSpace(erpConnStrDBMS))
                {
                    var builder = new System.Data.SqlClient.SqlConnectionStringBuilder();
                    builder.PersistSecurityInfo = false;
                    builder.MultipleActiveResultSets = true;
                    builder.DataSource = "sqlserver.example";
                    builder.InitialCatalog = "erp_database";
                    builder.IntegratedSecurity = false;
                    if (!builder.IntegratedSecurity)
                    {
                        // Integrated security is off, so the credentials are set explicitly.
                        // PersistSecurityInfo is switched on so they stay in the connection string
                        // after a connection opens.
                        builder.PersistSecurityInfo = true;
                        builder.UserID = "<user>";
                        builder.Password = "<password>";
                    }
                    return builder.ToString();
                }
                else
                    return erpConnStrDBMS;
            }
        }

       


        public void MyClose(bool result)
        {
            // Setting DialogResult only works when the window was shown with ShowDialog; otherwise
            // WPF throws InvalidOperationException.
            this.DialogResult = result;
            this.Close();
        }

        /// <summary>
        /// This constructor leaves view null and keeps whatever content the XAML declares.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
