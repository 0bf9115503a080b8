/*
 * Lists the queries of a SqlDataSource in a window. The constructor copies them into an
 * ObservableCollection before InitializeComponent, so Queries already holds them when the XAML is
 * built.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.DataAccess.Sql;

namespace Weldemex.BI.Data.View {
    public partial class ManageQueries : DevExpress.Xpf.Core.DXWindow {

        public ObservableCollection<SqlQuery> Queries { get; set; }

        public SqlQuery SelectedSqlQuery { get; set; }

        public ManageQueries(SqlDataSource sqlDataSource) {
            Queries = new ObservableCollection<SqlQuery>(sqlDataSource.Queries);
            InitializeComponent();
        }

        private void ButtonEditSettings_DefaultButtonClick(object sender, RoutedEventArgs e) {
        }
    }
}
