/*
 * Holds two connection properties pages: a WPF view page that only passes its dependencies to the
 * library base, and a generic presenter page used by CustomChooseConnectionPage. The presenter
 * catches OleDb failures while opening a connection. It replaces them with a plain Exception whose
 * Polish message tells the user to check that the named Access database engine redistributable is
 * installed.
 */
using DevExpress.DataAccess.UI.Wizard;
using DevExpress.DataAccess.Wizard;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.Xpf.DataAccess;
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace Weldemex.BI.Data.Presenters
{
    public class CustomConnectionPropertiesPage : DevExpress.Xpf.DataAccess.DataSourceWizard.ConnectionPropertiesPage
    {
        public CustomConnectionPropertiesPage(List<ProviderLookupItem> providers, IWizardRunnerContext context, IMessageBoxAccessor messageBoxAccessor, IOpenFileDialogAccessor openFileDialogAccessor)
           : base(providers, context, messageBoxAccessor, openFileDialogAccessor)
        {
        }
    }

    class CustomConnectionPropertiesPage<TModel> : ConnectionPropertiesPage<TModel> where TModel : class, ISqlDataSourceModel
    {
        public CustomConnectionPropertiesPage(IConnectionPropertiesPageView view, IWizardRunnerContext context, IConnectionStorageService connectionStorageService, SqlWizardOptions options, SensitiveInfoSavingBehavior databaseCredentialsSavingBehavior, List<ProviderLookupItem> dataProviders) :
            base(view, context, connectionStorageService, options, databaseCredentialsSavingBehavior, dataProviders)
        {
        }

        protected override IExceptionHandler ExceptionHandler
        {
            get  => base.ExceptionHandler;
        }

        public override bool Validate(out string errorMessage)
        {
            return base.Validate(out errorMessage);
        }
        /// <summary>
        /// Only OleDbException is caught. Any other exception from base.OpenConnection reaches the
        /// caller unchanged.
        /// </summary>
        protected override bool OpenConnection(DevExpress.DataAccess.Sql.SqlDataConnection connection)
        {
            try
            {
                return base.OpenConnection(connection);
            } catch (OleDbException)
            {
                // The new exception carries no inner exception, so the OleDb error details are not
                // passed on with it.
                throw new Exception("Nie udało się nawiązać połączenia z bazą. Sprawdź czy posiadasz zainstalowany \"Microsoft Access Database Engine 2010 Redistributable\".");
            }
        }
        public override Type GetNextPageType()
        {
            return base.GetNextPageType();
        }
    }
}
