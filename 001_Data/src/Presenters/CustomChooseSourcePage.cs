/*
 * Opening wizard page where the user picks one of the application's stored DataSource entries
 * through the view's CommonViewModel. Next is enabled only while a source is selected. Begin hooks
 * the view model's PropertyChanged so that each change makes the wizard re-check that flag. Commit
 * reloads the chosen source and copies it into the wizard model. For federated sources it also
 * resolves their member sources through the injected provider.
 */
using DevExpress.DataAccess.DataFederation;
using DevExpress.XtraReports.Wizards;
using DevExpress.DataAccess.Wizard.Model;
using DevExpress.DataAccess.Wizard.Services;
using DevExpress.Data.WizardFramework;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.UserControls;
using Weldemex.BI.Data.ViewModel;
using System;
using System.ComponentModel;
using DevExpress.Mvvm;
using Weldemex.BI.Data.Model;

namespace Weldemex.BI.Data.Presenters
{
    public class CustomChooseSourcePage<TModel> : WizardPageBase<ICustomChooseSourcePageView, TModel> where TModel : class, IDataSourceModel
    {
        private readonly IFederatedDataSourceProvider provider;
        public CustomChooseSourcePage(ICustomChooseSourcePageView view, IFederatedDataSourceProvider provider) : base(view) {
            this.provider = provider;
        }

        /// <summary>
        /// Returns false when the view, its view model or the selection is missing.
        /// </summary>
        public override bool MoveNextEnabled => this.View?.CommonViewModel?.SelectedDataSource != null;

        public override void Begin() {
            this.View.CommonViewModel.PropertyChanged += CommonViewModel_PropertyChanged;
        }

        void CommonViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // RaiseChanged makes the wizard read MoveNextEnabled again, so the Next button follows
            // the selection.
            this.RaiseChanged();
        }

        public override void Commit() {
            DataSource dataSource = this.View.CommonViewModel.SelectedDataSource;
            // The reload runs before FillModel, so the model is filled from the reloaded source.
            DataService.Reload(dataSource);

            Weldemex.BI.Data.Helper.DataSourceExtensions.FillModel(this.Model, dataSource);

            // Only a federation source gets this step, which reads its member data sources from
            // provider.GetDataSources().
            if (dataSource.DataSourceObj is FederationDataSource sqlDataSource) {
                Weldemex.BI.Data.Helper.DataSourceExtensions.ReadDataSources(sqlDataSource, provider.GetDataSources());
            }
        }
        public override Type GetNextPageType() {
            // The next page always uses XtraReportModel, whatever TModel this page was built with.
            return typeof(CustomChooseReportTypePage<XtraReportModel>);
        }
    }
}
