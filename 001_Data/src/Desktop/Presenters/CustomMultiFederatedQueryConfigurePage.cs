/*
 * Extends the DevExpress federated query wizard page. It reaches the base page's non-public
 * EditQuery, InitializeItems and GetExistingSources methods and its customQueries field through
 * reflection. Begin initializes the page items before the base Begin runs, then notifies
 * DataSourceViewModel that the current page changed. RunQueryBuilder opens the query editor seeded
 * with the first existing custom query and appends the edited result under the alias Query.
 */
using System.Collections.Generic;
using System.Reflection;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm;
using DevExpress.DataAccess.DataFederation;
using Weldemex.BI.Data.Helper;

namespace Weldemex.BI.Data.Presenters {
    class CustomMultiFederatedQueryConfigurePage<TModel> : MultiFederatedQueryConfigurePage<TModel> where TModel : class, IFederationDataSourceModel {
        /// <summary>
        /// Each lookup runs once per closed generic type, and GetMethod gives null when the base
        /// class has no member of that name.
        /// </summary>
        public static MethodInfo EditQueryMethodInfo = typeof(MultiFederatedQueryConfigurePage<TModel>).GetMethod("EditQuery", BindingFlags.Instance | BindingFlags.NonPublic);
        public static MethodInfo InitializeItemsMethodInfo = typeof(MultiFederatedQueryConfigurePage<TModel>).GetMethod("InitializeItems", BindingFlags.Instance | BindingFlags.NonPublic);
        public static MethodInfo GetExistingSourcesMethodInfo = typeof(MultiFederatedQueryConfigurePage<TModel>).GetMethod("GetExistingSources", BindingFlags.Instance | BindingFlags.NonPublic);
        private static FieldInfo customQueriesFieldInfo = typeof(MultiFederatedQueryConfigurePage<TModel>).GetField("customQueries", BindingFlags.Instance | BindingFlags.NonPublic);
        IFederatedDataSourceProvider dataSourcesProvider;
        IExceptionHandler exceptionHandler;

        public CustomMultiFederatedQueryConfigurePage(IFederatedDataSourceProvider dataSourcesProvider, IMultiFederatedQueryConfigurePageView view, IWizardRunnerContext context) : base(dataSourcesProvider, view, context) {
            this.dataSourcesProvider = dataSourcesProvider;
            this.exceptionHandler = context.CreateExceptionHandler(ExceptionHandlerKind.Nonstop);
        }

        public override void Begin() {

            // Items are initialized before base.Begin runs.
            InitializeItemsMethodInfo.Invoke(this, null);
            base.Begin();
            DataSourceViewModel.RaiseCurrentPageChanged();
        }

        public bool RunQueryBuilder() {
            var queries = customQueriesFieldInfo.GetValue(this) as List<QueryNode>;
            QueryNode query = null;
            // An empty or missing list leaves the editor seeded with a null query.
            if(queries?.Count > 0) query = queries[0];
            var result = EditQueryMethodInfo?.Invoke(this, new object[] { query }) as QueryNode;
            // A null result returns false and adds nothing to the list.
            if(result == null) return false;
            // Every query added here gets the same alias, Query.
            result.Alias = "Query";
            queries.Add(result);
            return true;
        }
    }
}
