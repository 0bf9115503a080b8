/*
 * Empty view model for the hamburger menu that relies on ViewModelBase alone.
 */
using DevExpress.Mvvm;

namespace Weldemex.BI.ViewModel
{
    public class MainMenuHamburgerViewModel : ViewModelBase
    {
        public MainMenuHamburgerViewModel()
        {
        }
    }
}
