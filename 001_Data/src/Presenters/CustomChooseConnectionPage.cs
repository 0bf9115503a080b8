/*
 * Customises the SQL data source wizard's connection choice page. When the user goes on to set up
 * a connection, the wizard opens CustomConnectionPropertiesPage<TModel> instead of the library's
 * default properties page. Every other step is left to the base page.
 */
using System;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Presenters;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.DataAccess.Wizard.Views;
using DevExpress.DataAccess.Wizard;

namespace Weldemex.BI.Data.Presenters
{
    class CustomChooseConnectionPage<TModel> : ChooseConnectionPage<TModel> where TModel : class, ISqlDataSourceModel
    {
        public CustomChooseConnectionPage(IChooseConnectionPageView view, IWizardRunnerContext context, IConnectionStorageService connectionStorageService, SqlWizardOptions options, SensitiveInfoSavingBehavior databaseCredentialsSavingBehavior) :
            base(view, context, connectionStorageService, options, databaseCredentialsSavingBehavior)
        {
        }

        /// <summary>
        /// The wizard creates the properties page from this type, so the OleDb error translation in
        /// CustomConnectionPropertiesPage&lt;TModel&gt; applies to every connection set up from
        /// here.
        /// </summary>
        protected override Type ConfigureConnectionPropertiesPage
        {
            get =>typeof(CustomConnectionPropertiesPage<TModel>);
        }

        public override void Begin()
        {
            base.Begin();
        }

        public override Type GetNextPageType()
        {
            return base.GetNextPageType();
        }
    }

}
