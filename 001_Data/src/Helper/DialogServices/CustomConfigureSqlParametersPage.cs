/*
 * Subclass of the DevExpress SQL parameters wizard page for any ISqlDataSourceModel; it adds no
 * behavior. Its constructor passes the view, context, parameter service, schema provider,
 * validator and options straight to the base.
 */
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm;

namespace Weldemex.BI.Data.Presenters {
    public class CustomConfigureSqlParametersPage<TModel> : ConfigureSqlParametersPage<TModel> where TModel : class, ISqlDataSourceModel {
        public CustomConfigureSqlParametersPage(IConfigureParametersPageView view, IWizardRunnerContext context, IParameterService parameterService, IDBSchemaProviderEx dbSchemaProviderEx, ICustomQueryValidator validator, SqlWizardOptions options) : base(view, context, parameterService, dbSchemaProviderEx, validator, options) {
        }
    }
}
