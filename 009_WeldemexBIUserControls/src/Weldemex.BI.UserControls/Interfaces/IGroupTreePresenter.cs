/*
 * A presenter for the group tree exposes the group list, deletes a catalog given a focused row,
 * and reloads the list.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.DragDrop;
using System.Collections;

namespace Weldemex.BI.UserControls.Interfaces
{
    public interface IGroupTreePresenter
    {
        IList groupListOC { get; }
        void DeleteCatalog(object groupFocusedRow);
        void RefreshList();
    }
}
