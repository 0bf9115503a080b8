/*
 * Subclass of the DevExpress multi-query parameters wizard page for SQL data source models; it
 * adds no behavior of its own. Its three constructors mirror the base overloads and forward every
 * argument unchanged. They differ in whether a service provider, a result schema provider or both
 * are supplied.
 */
using DevExpress.DataAccess.Sql;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Mvvm;
using System;

namespace Weldemex.BI.Data.Presenters {
    /// <summary>
    /// Generic over the wizard model, limited to classes that implement ISqlDataSourceModel, so it
    /// can stand in for the base page with any such model.
    /// </summary>
    class CustomMultiQueryConfigureParametersPage<TModel> : MultiQueryConfigureParametersPage<TModel> where TModel : class, ISqlDataSourceModel {
        /// <summary>
        /// Overload with a service provider and no result schema provider.
        /// </summary>
        public CustomMultiQueryConfigureParametersPage(IMultiQueryConfigureParametersPageView view, IParameterService parameterService, IServiceProvider serviceProvider, IDBSchemaProviderEx dbSchemaProviderEx, ICustomQueryValidator customQueryValidator, IWizardRunnerContext context, SqlWizardOptions options)
            : base(view, parameterService, serviceProvider, dbSchemaProviderEx, customQueryValidator, context, options) {
        }
        /// <summary>
        /// Overload with a result schema provider and no service provider.
        /// </summary>
        public CustomMultiQueryConfigureParametersPage(IMultiQueryConfigureParametersPageView view, IParameterService parameterService, IDBSchemaProviderEx dbSchemaProviderEx, IResultSchemaProvider resultSchemaProvider, ICustomQueryValidator customQueryValidator, IWizardRunnerContext context, SqlWizardOptions options)
            : base(view, parameterService, dbSchemaProviderEx, resultSchemaProvider, customQueryValidator, context, options) {
        }
        /// <summary>
        /// Overload that takes both providers.
        /// </summary>
        public CustomMultiQueryConfigureParametersPage(IMultiQueryConfigureParametersPageView view, IParameterService parameterService, IServiceProvider serviceProvider, IDBSchemaProviderEx dbSchemaProviderEx, IResultSchemaProvider resultSchemaProvider, ICustomQueryValidator customQueryValidator, IWizardRunnerContext context, SqlWizardOptions options)
            : base(view, parameterService, serviceProvider, dbSchemaProviderEx, resultSchemaProvider, customQueryValidator, context, options) {
        }
    }
}
