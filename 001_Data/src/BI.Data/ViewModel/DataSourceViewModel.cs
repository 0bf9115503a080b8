/*
 * Runs a data-source wizard from commands that a view can bind to. It wraps a
 * BIDataSourceWizardControl built for one DataSource and exposes Back, Next and Finish, plus
 * commands that belong to single pages. Those page commands are found by reflection, by property
 * name, on the current wizard page, and RefreshView turns their presence into visibility flags
 * after each move. Two static events let other code ask for a refresh or a step forward. When the
 * wizard completes, the result model is saved into DataSource, DialogResult is set and the close
 * callback runs.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using DevExpress.DataAccess.ConnectionParameters;
using DevExpress.DataAccess.Sql;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using Weldemex.BI.Data.Model;
using System.Reflection;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Presenters;
using Weldemex.BI.Framework;

namespace Weldemex.BI.Data
{
    public class DataSourceViewModel : ViewModelBase
    {
        /// <summary>
        /// These events are static, so code with no reference to this view model can raise them;
        /// every instance that has not called DetachEvent responds.
        /// </summary>
        public static event Action CurrentPageChanged;
        public static event Action NextPageEvent;

        public static void RaiseCurrentPageChanged()
            => CurrentPageChanged?.Invoke();

        public static void NextPage() => NextPageEvent?.Invoke();

        void BIDataSourceWizardControl_CurrentPageChanged()
        {
            RefreshView();
        }

        /// <summary>
        /// Callback from the owner; the completion handler invokes it after saving the result.
        /// </summary>
        readonly Action Close;

        internal BIDataSourceWizardControl WizardControl { get; }

        public DataSource DataSource { get; private set; }

        public DataSourceViewModel(DataSource dataSourceObj, Action close)
        {
            this.DataSource = dataSourceObj;
            this.WizardControl = new BIDataSourceWizardControl(dataSourceObj);
            // Subscriptions to static events stay in place until DetachEvent removes them; until
            // then this instance reacts to every raise.
            CurrentPageChanged += BIDataSourceWizardControl_CurrentPageChanged;
            NextPageEvent += DataSourceViewModel_NextPageEvent;

            WizardControl.WizardCompleted += WizardControl_WizardCompleted;
            this.Close = close;
        }

        void DataSourceViewModel_NextPageEvent()
        {
            Next();
        }

        [Command]
        public void Back()
        {
            // The move comes first and the refresh second, so the visibility flags describe the
            // page now shown.
            WizardControl.WizardNavigationModel.Previous();
            RefreshView();
        }

        public bool CanBack()
        {
            return WizardControl.WizardNavigationModel.CanPrevious();
        }

        internal void DetachEvent()
        {
            CurrentPageChanged -= BIDataSourceWizardControl_CurrentPageChanged;
            NextPageEvent -= DataSourceViewModel_NextPageEvent;
        }

        [Command]
        public void Next()
        {
            WizardControl.WizardNavigationModel.Next();
            RefreshView();
        }

        /// <summary>
        /// Holds the last page that RefreshView handled; comparing against it makes the
        /// page-arrival actions run once per arrival.
        /// </summary>
        public object CurrentPage { get; set; }

        void RefreshView()
        {
            var wizardPage = WizardControl.WizardNavigationModel.CurrentPage;
            var type = wizardPage?.GetType();
            if(type == null) return;
            // Each flag is true only when the page type declares a property of exactly that name,
            // whatever its value; e.g. a page with PreviewCommand but no AddQueryCommand gives
            // PreviewVisible true and AddQueryVisible false.
            RunQueryBuilderCommandVisible = type.GetProperty("RunQueryBuilderCommand") != null;
            

            EditRelationsVisible = type.GetProperty("EditRelationsCommand") != null;
            AddQueryVisible = type.GetProperty("AddQueryCommand") != null;
            PreviewVisible = type.GetProperty("PreviewCommand") != null;
            // A repeated refresh on the same page skips this block, so the query builder is not
            // reopened.
            if(!wizardPage.Equals(CurrentPage))
            {
                CurrentPage = wizardPage;
                if(CurrentPage is DevExpress.Xpf.DataAccess.DataSourceWizard.MultiFederatedQueryConfigurePage pg)
                {
                    if(AddQueryVisible)
                    {
                        var q = pg.CreateQueryBuilderRunner(new FederatedDataSourceProvider(), null);
                        // On the custom federated page that has an Add Query command, the query
                        // builder opens at once; if RunQueryBuilder returns true the wizard
                        // advances, and Next calls RefreshView again for the following page.
                        if(CurrentPage is CustomMultiFederatedQueryConfigurePage<SmReportModel> c)
                        {
                            if(c.RunQueryBuilder())
                                Next();
                        }
                    }
                }
            }
        }

        [Command]
        public void Preview()
        {
            // Does nothing when there is no current page or it has no ICommand property named
            // PreviewCommand; the command runs with a null parameter.
            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null) return;
            var property = type.GetProperty("PreviewCommand");
            if(property?.GetValue(page) is ICommand command)
                command.Execute(null);
        }

        [Command]
        public void AddQuery()
        {
            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null) return;
            var property = type.GetProperty("AddQueryCommand");
            if(property?.GetValue(page) is ICommand command)
                command.Execute(null);
        }

        /// <summary>
        /// Under the DevExpress POCO convention, a Can-prefixed method supplies CanExecute for the
        /// [Command] of the matching name; it returns false when the page lacks the command.
        /// </summary>
        public bool CanAddQuery()
        {
            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null) return false;
            var property = type.GetProperty("AddQueryCommand");
            if(property?.GetValue(page) is ICommand command)
            {
                return command.CanExecute(null);
            }

            return false;
        }

        [Command]
        public void EditRelations()
        {
            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null) return;
            var property = type.GetProperty("EditRelationsCommand");
            // Exceptions from the page's command are logged and do not reach the caller.
            if(property?.GetValue(page) is ICommand command)
                try
                {
                    object param = null;
                    command.Execute(param);
                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                }
        }

        public bool CanEditRelations()
        {
            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null) return false;
            var property = type.GetProperty("EditRelationsCommand");
            if(property?.GetValue(page) is ICommand command)
                return command.CanExecute(null);
            return false;
        }

        [Command]
        public void RunQueryBuilder()
        {

            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null)
                return;

            var property = type.GetProperty("RunQueryBuilderCommand");

 
            // As in EditRelations, a failure inside the page command is logged, not rethrown.
            if(property?.GetValue(page) is ICommand command)
                try
                {
                    object param = null;
                    command.Execute(param);
                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                }
        }

        public bool CanRunQueryBuilder()
        {
            var page = WizardControl.WizardNavigationModel.CurrentPage;
            var type = page?.GetType();
            if(type == null) return false;
            var property = type.GetProperty("RunQueryBuilderCommand");

            if(property?.GetValue(page) is ICommand command)
                return command.CanExecute(null);
            return false;
        }

        /// <summary>
        /// GetProperty and SetProperty keep the value in ViewModelBase and raise PropertyChanged
        /// when it changes, so bound controls follow the current page.
        /// </summary>
        public bool RunQueryBuilderCommandVisible
        {
            get => GetProperty(() => RunQueryBuilderCommandVisible);
            set => SetProperty(() => RunQueryBuilderCommandVisible, value);
        }

        public bool EditRelationsVisible
        {
            get => GetProperty(() => EditRelationsVisible);
            set => SetProperty(() => EditRelationsVisible, value);
        }

        public bool PreviewVisible
        {
            get => GetProperty(() => PreviewVisible);
            set => SetProperty(() => PreviewVisible, value);
        }

        public bool AddQueryVisible
        {
            get => GetProperty(() => AddQueryVisible);
            set => SetProperty(() => AddQueryVisible, value);
        }

        public bool CanNext()
        {
            return WizardControl.WizardNavigationModel.CanNext();
        }

        [Command]
        public void Finish()
        {
            WizardControl.WizardNavigationModel.Finish();
        }

        public bool CanFinish()
        {
            return WizardControl.WizardNavigationModel.CanFinish();
        }

        void WizardControl_WizardCompleted(object sender, EventArgs e)
        {
            // Only a Wizard<IDataSourceModel> sender yields a result model; with any other sender
            // nothing is saved and Close is not called.
            if (!(sender is DevExpress.Data.WizardFramework.Wizard<DevExpress.DataAccess.Wizard.Model.IDataSourceModel> wizard)) return;
            var model = wizard.GetResultModel();
            // The saved data source replaces the one passed to the constructor, so callers read
            // the wizard's result from DataSource.
            this.DataSource = model.SaveDataSource();
            DialogResult = true;
            this.Close?.Invoke();
        }

        /// <summary>
        /// Stays false unless the completion handler has run, which lets the caller tell a
        /// completed wizard from one that did not finish.
        /// </summary>
        public bool DialogResult { get; set; }
    }
}
