using DevExpress.Xpf.Core;
using Weldemex.BI.ViewModel;

namespace Weldemex.BI.View
{
    /// <summary>
    /// Okno nagłówka i stopki wydruku (PrintingSettingsViewModel.Footer); żadne okno programu go nie otwiera.
    /// </summary>
    public class PrintHeaderFooterView : DXWindow
    {
        public PrintHeaderFooterView(PrintingSettingsViewModel viewModel)
        {
            Title = "Nagłówek i stopka";
            DataContext = viewModel;
            viewModel.CloseHFAction = Close;
        }
    }
}
