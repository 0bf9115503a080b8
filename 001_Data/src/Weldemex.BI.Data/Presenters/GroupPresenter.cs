/*
 * Keeps an observable list of catalogs for one document type and passes group edits on to
 * CatalogService. The constructor stores its arguments and loads the list at once through
 * RefreshList, which fetches the catalogs for the stored document type and rebuilds the collection
 * through SetTree. Move, delete, add, change and remove calls go straight to the service and do
 * not reload the list, so a caller must call RefreshList to see their effect.
 */
using Weldemex.BI.UserControls.Extensions;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.UserControls.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Weldemex.BI.Data.Presenters
{
    public class GroupTreePresenter: IGroupTreePresenter
    {
        public ObservableCollection<Catalog> groupListOC;
        bool isAdmin;
        DocumentType documentType;

        /// <summary>
        /// The interface sees whatever instance the field holds at the time of the call; SetTree
        /// swaps in a new instance, so a view still holding the old one keeps showing stale items.
        /// </summary>
        IList IGroupTreePresenter.groupListOC => groupListOC;

        public GroupTreePresenter(bool isAdmin, DocumentType documentType)
        {
            this.isAdmin = isAdmin;
            this.documentType = documentType;
            Initialize();
        }
        private void Initialize()
        {
            RefreshList();
        }

        private static int CompareGroup(Catalog x, Catalog y)
        {
            // Uses culture-sensitive string comparison; a null Name on x throws here.
            return x.Name.CompareTo(y.Name);
        }

        public void SetTree(List<Catalog> source)
        {
            groupListOC = new ObservableCollection<Catalog>();
            // A placeholder entry with Id 0 always comes first, ahead of the sorted catalogs; for
            // example, source [B, A] yields [WSZYSTKIE, A, B].
            groupListOC.Add(new Catalog { Name = "WSZYSTKIE", Id = 0 });
            // Sort reorders the caller's list in place, so the list passed in is left sorted after
            // the call.
            source.Sort(CompareGroup);
            foreach(var group in source.OrderBy(x => x.Name))
            {
                groupListOC.Add(group);
            }
        }


        public void MoveGroup(Catalog group)
        {
            CatalogService.MoveGroup(group);
        }

        public void DeleteCatalog(object pRemoved)
        {
            // A non-null argument that is not a Catalog throws InvalidCastException; null passes
            // the cast and is then skipped.
            var catalog = (Catalog)pRemoved;
            if (catalog != null)
            {
                CatalogService.Delete(catalog);
            }
        }

        public void RefreshList()
        {
            SetTree(CatalogService.GetCatlogsForModule(documentType));
        }

        public void AddReportToGroup(int report, Catalog group, Catalog oldGroup, bool change)
        {
            CatalogService.AddReportToGroup(report, group, oldGroup, change, documentType);
        }


        public bool ChangeGroup(IEnumerable<int> reportList, Catalog oldGroup, Catalog newGroup)
        {
           
            // A failure is logged and swallowed; the method returns false whether or not the
            // service call succeeded.
            try
            {
                CatalogService.ChangeGroup(reportList, oldGroup, newGroup);
            }
            catch (Exception ex)
            {
                Framework.Log.Error(ex);
            }

            return false;
        }

        public bool RemoveFromGroup(List<int> reports, Catalog catalog)
        {
            // Follows the same pattern as ChangeGroup: errors go only to the log, and the result
            // is false in every case.
            try
            {
                CatalogService.RemoveFromGroup(reports, catalog);
            }
            catch (Exception ex)
            {
                Framework.Log.Error(ex);
            }
            return false;
        }
    }
    
}
