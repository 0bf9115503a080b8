/*
 * Exposes the main view model plus an optional overlay, its header and a close command.
 */
namespace Weldemex.BI.Framework.DI
{
    public interface IChromeViewModel : IViewModel
    {
        IMainViewModel Main { get; }
        RelayCommand CloseOverlayCommand { get; }
        bool HasOverlay { get; }

        string OverlayHeader { get; }

        BaseViewModel Overlay { get; }
    }
}
