/*
 * Wraps a DevExpress tree list of groups and relays what happens in it to a host. Selection
 * changes are pushed into bindable dependency properties: one for the newly selected item and one
 * for the list of selected rows. Add, edit and delete link clicks, drag-drop, mouse-up and
 * lost-focus events are forwarded through public delegate fields that the host assigns.
 * SetGroupLinks enables or disables the three links from a group id, and RefreshGroupData asks the
 * tree to reload its data.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.DragDrop;
using Weldemex.BI.UserControls.Interfaces;
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Weldemex.BI.UserControls
{
    /// <summary>
    ///     Logika interakcji dla GroupTreeUC.xaml
    /// </summary>
    public partial class GroupTreeUC : UserControl, IToolView
    {

        /// <summary>
        /// Set from the tree's SelectedItemChanged with the new item, so a binding on it follows
        /// the selection.
        /// </summary>
        public object GroupSelectedItem
        {
            get { return (object)GetValue(GroupSelectedItemProperty); }
            set { SetValue(GroupSelectedItemProperty, value); }
        }

        public IEnumerable GroupItemSource
        {
            get { return (IEnumerable)GetValue(GroupItemSourceProperty); }
            set { SetValue(GroupItemSourceProperty, value); }
        }

        /// <summary>
        /// Replaced with the tree's SelectedItems each time the selection changes.
        /// </summary>
        public IList GroupSelectedItems
        {
            get { return (IList)GetValue(GroupSelectedItemsProperty); }
            set { SetValue(GroupSelectedItemsProperty, value); }
        }


        /// <summary>
        /// Registered without metadata, so the default is null and there is no change callback.
        /// </summary>
        public static readonly DependencyProperty GroupSelectedItemProperty =
            DependencyProperty.Register("GroupSelectedItem", typeof(object), typeof(GroupTreeUC));

        public static readonly DependencyProperty GroupItemSourceProperty =
            DependencyProperty.Register("GroupItemSource", typeof(IEnumerable), typeof(GroupTreeUC));

        public static readonly DependencyProperty GroupSelectedItemsProperty =
            DependencyProperty.Register("GroupSelectedItems", typeof(IList), typeof(GroupTreeUC));

        /// <summary>
        /// These are public delegate fields, not events, so the host assigns or combines them
        /// directly. Each handler below invokes its field only when it is not null, so an
        /// unassigned one is skipped.
        /// </summary>
        public EventHandler TreeListDropped;
        public TreeListDropEventHandler TreeListDrop;
        public EventHandler MouseUpTreeList;
        public EventHandler LostFocusLinks;
        public SelectedItemChangedEventHandler SelectedItemChanged;
        /// <summary>
        /// Dodaj, Edytuj and Usun receive the click of the matching hyperlink with its original
        /// sender and arguments.
        /// </summary>
        public EventHandler Dodaj;
        public EventHandler Edytuj;
        public EventHandler Usun;

        public GroupTreeUC()
        {
            InitializeComponent();
            treeList.SelectedItemChanged += treeList_SelectedItemChanged;
            treeList.SelectionChanged += TreeList_SelectionChanged;
        }

        private void TreeList_SelectionChanged(object sender, DevExpress.Xpf.Grid.TreeList.TreeListSelectionChangedEventArgs e)
        {
            GroupSelectedItems = treeList.SelectedItems;
        }

        private void HLinkDodaj_Click(object sender, RoutedEventArgs e)
        {
            if (Dodaj != null) Dodaj(sender, e);
        }

        private void HLinkUsuń_Click(object sender, RoutedEventArgs e)
        {
            if (Usun != null) Usun(sender, e);
        }

        private void HLinkEdytuj_Click(object sender, RoutedEventArgs e)
        {
            if (Edytuj != null) Edytuj(sender, e);
        }

        void treeList_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // The property is updated before the host callback runs, so a SelectedItemChanged
            // handler that reads GroupSelectedItem already sees the new item.
            GroupSelectedItem = e.NewItem;
            if (SelectedItemChanged != null)
                SelectedItemChanged(sender, e);
        }

        /// <summary>
        /// Metoda ustaw widoczność w zależności od wybranej wewnętrznej grupy
        /// </summary>
        /// <param name="idGroup"></param>
        public void SetGroupLinks(int idGroup)
        {
            // Id 0 enables only adding, and id 1 disables all three links. Any other id, for
            // example 5 or -1, enables add, edit and delete.
            if (idGroup == 0)
            {
                HLinkDodaj.IsEnabled = true;
                HLinkUsuń.IsEnabled = HLinkEdytuj.IsEnabled = false;
            }
            else if (idGroup == 1)
            {
                HLinkDodaj.IsEnabled = HLinkUsuń.IsEnabled = HLinkEdytuj.IsEnabled = false;
            }
            else
            {
                HLinkDodaj.IsEnabled = HLinkUsuń.IsEnabled = HLinkEdytuj.IsEnabled = true;

            }
        }

        public void RefreshGroupData()
        {
            treeList.RefreshData();
        }

        /// <summary>
        /// The typed TreeListDroppedEventArgs travels through a plain EventHandler, so a handler
        /// must cast e back to read it.
        /// </summary>
        void TreeListDragDropManager_Dropped(object sender, TreeListDroppedEventArgs e)
        {
            if (TreeListDropped != null) TreeListDropped(sender, e);
        }

        /// <summary>
        /// Unlike Dropped, this keeps its typed TreeListDropEventHandler, so the host receives
        /// TreeListDropEventArgs directly.
        /// </summary>
        private void TreeListDragDropManager_Drop(object sender, TreeListDropEventArgs e)
        {
            if (TreeListDrop != null) TreeListDrop(sender, e);
        }

        public void ShowError(string error)
        {
            throw new NotSupportedException();
        }

        public void ShowInfo(string info)
        {
            throw new NotSupportedException();
        }

        public bool ShowQuestion(string question)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The MouseButtonEventArgs arrive as EventArgs, so a handler must cast e to read the
        /// button.
        /// </summary>
        private void treeList_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MouseUpTreeList != null) MouseUpTreeList(sender, e);
        }

        private void HLinkUsuń_LostFocus(object sender, RoutedEventArgs e)
        {
            if (LostFocusLinks != null) LostFocusLinks(sender, e);
        }
    }
}
