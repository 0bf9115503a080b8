/*
 * Menu item types for a hamburger menu: a submenu that holds child items and a link to its parent,
 * plus an add-dashboard entry and a separator that carry no data of their own.
 */
using DevExpress.Xpf.WindowsUI;
using System.Collections.Generic;

namespace Weldemex.BI.Model
{
    public class EllatroSubMenuItem : EllatroMenuItem
    {
        /// <summary>
        /// Only this single-argument form sets Placement to Main; the two-argument form leaves
        /// Placement at its default.
        /// </summary>
        public EllatroSubMenuItem(IList<EllatroMenuItem> children) : this(children, null)
        {
            Placement = HamburgerMenuItemPlacement.Main;
        }
        public HamburgerMenuItemPlacement Placement { get; set; }
        public EllatroSubMenuItem(IList<EllatroMenuItem> children, EllatroSubMenuItem parent)
        {
            Children = children;
            Parent = parent;
        }
        /// <summary>
        /// Collapses depth-first: nested submenus are collapsed before this item, and plain child
        /// items are skipped.
        /// </summary>
        public void Collapse()
        {
            if (Children != null)
            {
                foreach (var item in Children)
                {
                    if (item is EllatroSubMenuItem)
                        (item as EllatroSubMenuItem).Collapse();
                }
            }
            IsExpanded = false;
        }
        public ICollection<EllatroMenuItem> Children
        {
            get { return GetProperty(() => Children); }
            set { SetProperty(() => Children, value); }
        }
        public EllatroSubMenuItem Parent { get; set; }
    }

    public class AddDashboardItem : EllatroMenuItem
    {
        public AddDashboardItem()
        {

        }
    }

    public class EllatroMenuSeparator : EllatroMenuItem
    {
        public EllatroMenuSeparator()
        {

        }
    }
}
