/*
 * Supplies a report wizard page with a fixed Description text and a CommonViewModel property,
 * stored through the POCO view model's GetProperty/SetProperty so bindings are notified of
 * changes.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.DataAccess.DataSourceWizard;
using DevExpress.Xpf.Reports.UserDesigner.ReportWizard;
using Weldemex.BI.Data.ViewModel;

namespace Weldemex.BI.Data.View {
    [POCOViewModel]
    public class CustomChooseSourceView : WizardPageBase, ICustomChooseSourcePageView, IReportWizardPage {
        public override string Description {
            get { return "Wybierz źródło do umieszczenia w raporcie"; }
        }

        public SourceListViewModel CommonViewModel {
            get { return GetProperty(() => CommonViewModel); }
            set { SetProperty(() => CommonViewModel, value); }
        }

        public CustomChooseSourceView() {
            // The page builds its own source list model, passing null for both constructor
            // arguments.
            CommonViewModel = new SourceListViewModel(null, null);
        }


    }
}
