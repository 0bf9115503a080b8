/*
 * A tree-list control of report groups. It writes the tree's current item and selected items into
 * dependency properties when selection events fire, and passes drag, drop and toolbar
 * add/edit/delete events to delegate fields that the host assigns. Each of these does nothing
 * while its field is null. The tree layout can be saved to an in-memory stream and restored later,
 * and SaveNodeState must run before RestoreNodesState. Expand and collapse commands act on the
 * first selected node, or on the whole tree when nothing is selected.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.DragDrop;
using DevExpress.Xpf.Grid.TreeList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    /// Interaction logic for GroupTreePOWUC.xaml
    /// </summary>
    public partial class GroupTreePOWUC : UserControl, System.ComponentModel.INotifyPropertyChanged
    {

        #region public properties
        /// <summary>
        /// Updated from the tree's CurrentItem each time the selected item changes.
        /// </summary>
        public readonly static DependencyProperty GroupFocusedRowProperty = DependencyProperty.Register("GroupFocusedRow",
               typeof(Object),
               typeof(GroupTreePOWUC));

        /// <summary>
        /// Nothing in this class writes this property.
        /// </summary>
        public readonly static DependencyProperty GroupFocusedNodeProperty = DependencyProperty.Register("GroupFocusedNode",
               typeof(Object),
               typeof(GroupTreePOWUC));

        public readonly static DependencyProperty GroupItemSourceProperty = DependencyProperty.Register("GroupItemSource",
               typeof(IList),
               typeof(GroupTreePOWUC));

        /// <summary>
        /// Reassigned to the tree's SelectedItems list on every selection change.
        /// </summary>
        public readonly static DependencyProperty GroupSelectedItemsProperty = DependencyProperty.Register("GroupSelectedItems",
               typeof(IList),
               typeof(GroupTreePOWUC));

        public readonly static DependencyProperty DragDropLabelProperty = DependencyProperty.Register("DragDropLabel",
               typeof(string),
               typeof(GroupTreePOWUC));


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Host-assigned delegate fields, not events, so assigning with = replaces any earlier
        /// handler.
        /// </summary>
        public EventHandler TreeListDropped;
        public TreeListDropEventHandler TreeListDrop;
        public SelectedItemChangedEventHandler SelectedGroupChanged;
        public EventHandler Dodaj;
        public EventHandler Edytuj;
        public EventHandler Usun;
        public DragEventHandler DragOverHandler;
        public DragEventHandler DragEnterHandler;
        public DragEventHandler DragLeaveHandler;
        #endregion public properties
        /// <summary>
        /// Holds the last layout snapshot. It stays null until SaveNodeState runs.
        /// </summary>
        private MemoryStream ms;

        internal void RaisePropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        public Object GroupFocusedRow
        {
            get { return GetValue(GroupFocusedRowProperty); }
            set
            {
                SetValue(GroupFocusedRowProperty, value);
            }
        }


        public Object GroupFocusedNode
        {
            get { return GetValue(GroupFocusedNodeProperty); }
            set
            {
                SetValue(GroupFocusedNodeProperty, value);
            }
        }


        public IList GroupItemSource
        {
            get { return (IList)GetValue(GroupItemSourceProperty); }
            set { SetValue(GroupItemSourceProperty, value); }
        }


        public IList GroupSelectedItems
        {
            get { return (IList)GetValue(GroupSelectedItemsProperty); }
            set { SetValue(GroupSelectedItemsProperty, value); }
        }


        /// <summary>
        /// PropertyChanged is raised only for assignments made through this wrapper, not for direct
        /// SetValue calls or bindings.
        /// </summary>
        public string DragDropLabel
        {
            get { return (string)GetValue(DragDropLabelProperty); }
            set
            {
                SetValue(DragDropLabelProperty, value);
                RaisePropertyChanged("DragDropLabel");
            }
        }
        /// <summary>
        /// Only stored here; no code in this class reads it.
        /// </summary>
        public bool IsAdmin { get; set; }
        /// <summary>
        /// Chains to the main constructor with IsAdmin set to false.
        /// </summary>
        public GroupTreePOWUC() : this(false)
        {
        }

        public GroupTreePOWUC(bool IsAdmin)
        {
            // Set before InitializeComponent, so the flag already holds while the XAML tree is
            // built.
            this.IsAdmin = IsAdmin;
            this.InitializeComponent();

            treeList.SelectionChanged += TreeList_SelectionChanged;

            // Forwards the tree's drag events to the host's handlers, if set.
            this.treeList.DragOver += DXDataGrid_DragOver;
            this.treeList.DragEnter += DXDataGrid_DragEnter;
            this.treeList.DragLeave += DXDataGrid_DragLeave;
        }

        private void DXDataGrid_DragLeave(object sender, DragEventArgs e)
        {
            if (this.DragLeaveHandler != null)
            {
                this.DragLeaveHandler(sender, e);
            }
        }

        private void DXDataGrid_DragEnter(object sender, DragEventArgs e)
        {
            if (this.DragEnterHandler != null)
            {
                this.DragEnterHandler(sender, e);
            }
        }

        private void DXDataGrid_DragOver(object sender, DragEventArgs e)
        {
            if (this.DragOverHandler != null)
            {
                this.DragOverHandler(sender, e);
            }
        }

        private void TreeList_SelectionChanged(object sender, TreeListSelectionChangedEventArgs e)
        {
            // Stores the tree list's own SelectedItems collection, not a copy.
            this.GroupSelectedItems = this.treeList.SelectedItems;
        }


        private void HLinkDodaj_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (this.Dodaj != null)
                this.Dodaj(sender, e);
        }

        private void HLinkUsuń_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (this.Usun != null)
                this.Usun(sender, e);
        }

        private void HLinkEdytuj_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            if (this.Edytuj != null)
                this.Edytuj(sender, e);
        }

        private void TreeList_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Set before the host is notified, so SelectedGroupChanged handlers can already read
            // GroupFocusedRow.
            this.GroupFocusedRow = this.treeList.CurrentItem;

            if (this.SelectedGroupChanged != null)
                this.SelectedGroupChanged(sender, e);
        }
        /// <summary>
        /// Odświeża dane grupy.
        /// </summary>
        public void RefreshGroupData()
        {
            this.treeList.RefreshData();
        }
        /// <summary>
        /// Zwraca indeks zaznaczonego rekordu grupy.
        /// </summary>
        /// <returns></returns>
        public int[] GetSelectedRowHandles()
        {
            // Returns an empty array when no row is selected. Zwin_Click and Rozwin_Click rely on
            // this to choose between one node and the whole tree.
            return this.treeList.GetSelectedRowHandles();
        }
        /// <summary>
        /// Zwraca zaznaczony rekord grupy.
        /// </summary>
        /// <param name="i">indeks rekordu.</param>
        /// <returns></returns>
        public TreeListNode GetNodeByRowHandle(int i)
        {
            return treeListView1.GetNodeByRowHandle(i);
        }

        public void SelectGroupItem(int rowHandle)
        {
            this.treeList.SelectItem(rowHandle);
        }

        public void UnselectGroups()
        {
            this.treeList.UnselectAll();
        }
        /// <summary>
        /// Forwards the drag-drop manager's Dropped event to the host, if a handler is set.
        /// </summary>
        private void TreeListDragDropManager_Dropped(object sender, TreeListDroppedEventArgs e)
        {
            if (this.TreeListDropped != null)
                this.TreeListDropped(sender, e);
        }

        /// <summary>
        /// Forwards the drag-drop manager's Drop event to the host, if a handler is set.
        /// </summary>
        private void TreeListDragDropManager_Drop(object sender, TreeListDropEventArgs e)
        {
            if (this.TreeListDrop != null)
            {
                this.TreeListDrop(sender, e);
            }
        }
        #region save/restore layout node

        public void SaveNodeState()
        {
            // Each call replaces the stream, so only the latest snapshot can be restored.
            this.ms = new MemoryStream();
            this.treeList.SaveLayoutToStream(this.ms);
        }

        public void RestoreNodesState()
        {
            // Saving leaves the stream position at its end, so it is rewound here first; without
            // that the restore would read nothing. The same snapshot can be restored many times.
            // Calling this before SaveNodeState throws, because ms is null.
            this.ms.Seek(0, SeekOrigin.Begin);
            this.treeList.RestoreLayoutFromStream(this.ms);
        }
        #endregion save/restore layout node
        /// <summary>
        /// Zwninięcie w ramach Parent rekordu aktualnie uaznaczonego w ramach grupy. Jeżeli żaden raport z poziomu grupy nie jest zaznaczony - zwinięcie wszystkich rekordów.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Zwin_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            int[] selectedGroupHandles = this.GetSelectedRowHandles();
            // Only the first handle is used. For handles [5, 2], only the node for handle 5 and
            // its subtree collapse.
            if (selectedGroupHandles.Count() > 0)
            {
                TreeListNode node = this.GetNodeByRowHandle(selectedGroupHandles[0]);
                node.CollapseAll();
            }
            else
                treeListView1.CollapseAllNodes();
        }
        /// <summary>
        /// Rozwinięcie w ramach Parent rekordu aktualnie uaznaczonego w ramach grupy. Jeżeli żaden raport z poziomu grupy nie jest zaznaczony - rozwinięcie wszystkich rekordów.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Rozwin_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            int[] selectedGroupHandles = this.GetSelectedRowHandles();
            // Mirrors Zwin_Click: it expands the first selected node's subtree, or the whole tree
            // when the handle array is empty.
            if (selectedGroupHandles.Count() > 0)
            {

                TreeListNode node = this.GetNodeByRowHandle(selectedGroupHandles[0]);
                node.ExpandAll();
            }
            else
                treeListView1.ExpandAllNodes();
        }
        /// <summary>
        /// Zwninięcie wszystkich rekordów grupy.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZwinWszystko_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.CollapseExpandAll(true);
        }
        /// <summary>
        /// Rozwinięcie wszystkich rekordów grupy.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RozwinWszystko_Click(object sender, DevExpress.Xpf.Bars.ItemClickEventArgs e)
        {
            this.CollapseExpandAll(false);
        }

        /// <summary>
        /// True collapses every node and false expands every node, through the tree list's View.
        /// </summary>
        private void CollapseExpandAll(bool collapse)
        {
            if (collapse)
                this.treeList.View.CollapseAllNodes();
            else
                this.treeList.View.ExpandAllNodes();
        }

    }
}
