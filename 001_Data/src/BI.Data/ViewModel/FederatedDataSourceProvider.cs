/*
 * Supplies the federated-query wizard with the data components of the application's data sources,
 * held in static lists.
 */
using DevExpress.DataAccess;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using Weldemex.BI.Data.Model;
using System.Collections.Generic;
using System.Linq;

namespace Weldemex.BI.Data
{
	public class FederatedDataSourceProvider : IFederatedDataSourceProvider
	{
		public static List<DataSource> DataSources { get; private set; }

		public static List<DataComponentBase> List { get; private set; }

		public static void SetDataSources()
		{
			// SetDataSources must run before GetDataSources, because List is null until then. Each
			// call reloads both lists from DataService.
			DataSources = DataService.GetDataSources();

			List = DataSources.Select(s=>s.DataSourceObj).ToList();
		}

		public IEnumerable<DataComponentBase> GetDataSources() => List;
	}
}
