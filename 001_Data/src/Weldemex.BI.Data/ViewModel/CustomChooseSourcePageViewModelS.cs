/*
 * Contract for a view exposing a settable source-list view model.
 */
namespace Weldemex.BI.Data.ViewModel {
    public interface ICustomChooseSourcePageView  {
        SourceListViewModel CommonViewModel { get; set; }
    }
}
