/*
 * Builds a name-sorted list of the catalogs available for a document module, with every IsSet flag
 * cleared. When given an existing selection, it copies the IsSet flags of saved catalogs onto the
 * matching entries. CloseCommand invokes CloseAction so the hosting view can close.
 */
namespace Weldemex.BI.Data.ViewModel
{
    using System.Collections.ObjectModel;
    using Weldemex.BI.Data.Model;
    using Weldemex.BI.Data.Service;
    using DevExpress.Mvvm;
    using System.Linq;

    public class CatalogElementViewModel : MyViewModelBase
    {
        private DocumentType moduleType;

        public ObservableCollection<Catalog> Catalogs
        {
            get => GetProperty(() => Catalogs);
            set => SetProperty(() => Catalogs, value);
        }

        /// <summary>
        /// Without a module type, moduleType keeps its default value when the catalog list is
        /// loaded.
        /// </summary>
        public CatalogElementViewModel()
        {
            SetCommands();
            SetProperty();
        }

        public CatalogElementViewModel(DocumentType moduleType)
        {
            this.moduleType = moduleType;
            SetCommands();
            SetProperty();
        }

        public CatalogElementViewModel(DocumentType moduleType, ObservableCollection<Catalog> catalogs)
        {
            this.moduleType = moduleType;
            SetCommands();
            SetProperty();
            SetCatalogs(catalogs);
        }

        protected override void SetCommands()
        {
            this.CloseCommand = new DelegateCommand(() => Close());
        }

        protected override void SetProperty()
        {
            Catalogs = new ObservableCollection<Catalog>();

            var catalog = CatalogService.GetCatlogsForModule(moduleType);
            foreach (var c in catalog.OrderBy(x => x.Name))
            {
                c.IsSet = false;
                Catalogs.Add(c);
            }
        }

        private void SetCatalogs(ObservableCollection<Catalog> catalogs)
        {
            // Entries with Id 0 are skipped and the others are matched by Id, so a selection of
            // [{Id 3, IsSet true}] sets only catalog 3.
            foreach (var catalog in catalogs.Where(x => x.Id != 0))
            {
                Catalogs.FirstOrDefault(x => x.Id == catalog.Id).IsSet = catalog.IsSet;
            }
        }
    }
}
