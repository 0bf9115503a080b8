/*
 * Builds and maintains the WPF hamburger navigation menu. GetMenuItems assembles the items from
 * permission checks and data-service queries: dashboards, the ad hoc, spreadsheet and report
 * groups, data source, notifications, administration and an account submenu, with separators
 * between blocks. Item commands go through RaiseMenuItemClick or DashboardItemMenu to the click
 * events, and the handler's result decides whether ChangeSelectedItem moves the single tracked
 * selection. DataService.RefreshMenu rebuilds the whole list on the UI thread and carries over
 * expansion and selection, while SignalR dashboard-list notifications replace only the dashboards
 * submenu's children. Expanding the dashboards submenu collapses the other submenus, and
 * expandFlag guards that step against re-entry.
 */
using DevExpress.Mvvm;
using DevExpress.Xpf.WindowsUI;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Weldemex.BI.View
{
    /// <summary>
    /// InitMenu must run before the first RefreshMenu, because RefreshMenu starts by copying
    /// MenuList and would throw on a null list.
    /// </summary>
    public class HamburgerMenuViewModel : INotifyPropertyChanged
    {
        public List<EllatroMenuItem> MenuList { get; private set; }
        /// <summary>
        /// The item currently marked selected. ChangeSelectedItem clears its IsSelected before
        /// marking the new one, so selection changes made through this class leave one marked item.
        /// </summary>
        private EllatroMenuItem selected = null;
        private ResourceDictionary Resources;
        private HamburgerMenu hamburger;
        /// <summary>
        /// Replaced with a new list on every GetDashboards call and then handed out as the
        /// dashboards submenu's children.
        /// </summary>
        public List<EllatroMenuItem> Dashboards = new List<EllatroMenuItem>();
        /// <summary>
        /// True while CollapseItems runs, so IsExpanded changes raised by collapsing siblings do
        /// not start another collapse pass.
        /// </summary>
        private bool expandFlag = false;
        /// <summary>
        /// The most recently built dashboards submenu, which OnDashboardListChanged refreshes. It
        /// stays null when the user lacks dashboard permission.
        /// </summary>
        private EllatroSubMenuItem dashboardsSubMenu = null;

        /// <summary>
        /// Handlers get the item's PUBLIC_CALL and a second string: the document id for menu items,
        /// or NAZWA_WPF for dashboards. A true result marks the item selected. With several
        /// subscribers, the multicast call returns the last handler's result.
        /// </summary>
        public event Func<string, string, bool> MenuItemClick;
        public event Func<string, string, bool> DashboardItemMenuClick;
        public event Action AddDashboardItemMenuClick;
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        public HamburgerMenuViewModel(HamburgerMenu hamburger, ResourceDictionary resources)
        {
            this.hamburger = hamburger;
            Resources = resources;
            // DataService.RefreshMenu is static, so this subscription keeps the instance reachable
            // from DataService.
            DataService.RefreshMenu += RefreshMenu;
        }

        private void RefreshMenu()
        {
            // The rebuild runs on the UI thread at Background priority. Invoke is synchronous, so
            // a caller on another thread waits until the menu has been rebuilt.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Snapshot taken before InitMenu replaces MenuList. Expansion state is then copied
                // to new items with the same NAZWA_WPF, and items that no longer exist are
                // dropped.
                var oldMenuList = MenuList.ToList();
                InitMenu();
                foreach (EllatroMenuItem item in oldMenuList)
                {
                    EllatroMenuItem founded = MenuList.FirstOrDefault(x => x.NAZWA_WPF == item.NAZWA_WPF);
                    if (founded != null)
                    {
                        founded.IsExpanded = item.IsExpanded;
                    }
                }

                // Searches the top-level items plus the first level of submenu children; deeper
                // nesting is not searched.
                List<EllatroMenuItem> allMenus = new List<EllatroMenuItem>();
                allMenus.AddRange(MenuList);
                allMenus.AddRange(MenuList.Where(x => x is EllatroSubMenuItem).Select(x => x as EllatroSubMenuItem).SelectMany(x => x.Children));
                if (selected != null)
                {
                    var allFounded = allMenus.Where(x => x.NAZWA_WPF == selected.NAZWA_WPF);
                    // Leaves are preferred over submenus with the same name. For example, when
                    // reports exist, both the Report submenu and its first child are named Report,
                    // so the child is picked.
                    EllatroMenuItem sel = allFounded.FirstOrDefault(x => !(x is EllatroSubMenuItem)) ?? allFounded.FirstOrDefault();
                    if (sel != null)
                    {
                        selected.IsSelected = false;
                        sel.IsSelected = true;
                        selected = sel;
                    }
                    else if (selected.ParentId != 0)
                    {
                        sel = MenuList.FirstOrDefault(x => x.ParentId == selected.ParentId);
                        if (sel != null)
                        {
                            selected.IsSelected = false;
                            sel.IsSelected = true;
                            selected = sel;
                        }
                    }
                }

                // MenuList is a new plain List on each rebuild, so the control only shows it once
                // ItemsSource is reassigned.
                hamburger.ItemsSource = MenuList;
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        internal List<EllatroMenuItem> InitMenu()
        {
            // Replaces MenuList with a freshly built list and returns it.
            return MenuList = GetMenuItems();
        }

        private void AddSettingsToMenu(List<EllatroMenuItem> menuItems)
        {
            List<EllatroMenuItem> result = new List<EllatroMenuItem>();
            // The profile entry is left out for the user "ellatro" and in demo mode. Logout is
            // always added below it.
            if (PermissionService.CurentUserName != "ellatro" && !LocalInfo.Demo)
                result.Add(new EllatroMenuItem()
                {
                    Level = 2,
                    NAZWA_WPF = EllatroMenuKeys.Profile,
                    PUBLIC_CALL = EllatroMenuKeys.Profile,
                    ICON = Resources["user"],
                    Command = new DelegateCommand<object>(RaiseMenuItemClick)
                });
            result.Add(new EllatroMenuItem()
            {
                Level = 2,
                NAZWA_WPF = EllatroMenuKeys.Logout,
                PUBLIC_CALL = EllatroMenuKeys.Logout,
                ICON = Resources["power"],
                Command = new DelegateCommand<object>(RaiseMenuItemClick),
            });

            // Account submenu labelled with the current user name and placed at the bottom. Its
            // icon is a template that draws a 30x30 ellipse filled with the user's picture.
            EllatroSubMenuItem subMenu = new EllatroSubMenuItem(result, null)
            {
                NAZWA_WPF = PermissionService.CurentUserName,
                PUBLIC_CALL = EllatroMenuKeys.Account,
                Placement = HamburgerMenuItemPlacement.Bottom,
            };
            ControlTemplate ct = new ControlTemplate();
            var fef = new FrameworkElementFactory(typeof(Ellipse));
            fef.SetValue(Ellipse.HeightProperty, 30.0);
            fef.SetValue(Ellipse.WidthProperty, 30.0);
            // If ByteToImage returns null, the brush has no image source and the circle is drawn
            // without a picture.
            fef.SetValue(Ellipse.FillProperty, new System.Windows.Media.ImageBrush { ImageSource = ByteToImage(PermissionService.UserImage) });
            ct.VisualTree = fef;
            subMenu.ICON = ct;
            menuItems.Add(subMenu);
        }

        /// <summary>
        /// Decodes the bytes with a BitmapImage read from a MemoryStream. Any exception, including
        /// the ArgumentNullException MemoryStream throws for a null array, is logged, and the
        /// method returns null.
        /// </summary>
        public static ImageSource ByteToImage(byte[] imageData)
        {
            try
            {
                BitmapImage biImg = new BitmapImage();
                MemoryStream ms = new MemoryStream(imageData);
                biImg.BeginInit();
                biImg.StreamSource = ms;
                biImg.EndInit();

                ImageSource imgSrc = biImg;

                return imgSrc;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return null;
        }

        private void DashboardItemMenu(object obj)
        {
            // AddDashboardItem is stored in lists of EllatroMenuItem, so this check must come
            // first; otherwise the general branch would take it. The add entry is selected
            // unconditionally, while a dashboard is selected only when the handler returns true.
            if (obj is AddDashboardItem)
            {
                AddDashboardItemMenuClick?.Invoke();
                ChangeSelectedItem(obj as AddDashboardItem);
            }
            else if (obj is EllatroMenuItem)
            {
                var currentItem = (obj as EllatroMenuItem);
                if (DashboardItemMenuClick?.Invoke(currentItem.PUBLIC_CALL, currentItem.NAZWA_WPF) ?? false)
                    ChangeSelectedItem(currentItem);
            }
        }

        private List<EllatroMenuItem> GetMenuItems()
        {
            List<EllatroMenuItem> menuItems = new List<EllatroMenuItem>();
            AddDashboardsToMenu(menuItems);
            // The separator after dashboards is added only if the dashboards submenu was added and
            // the user holds some permission other than the two dashboard symbols.
            if (menuItems.Count > 0 && PermissionService.PermissionsSymbol.Any(x => x != SymbolType.ADashboard && x != SymbolType.VDashboard))
                AddSeparator(menuItems);
            // The negative ids identify each group, and the group's document children carry the
            // same value as ParentId.
            AddElementToMenu(menuItems, DocumentType.ADHOC, "AN", EllatroMenuKeys.Adhoc, "adhocMenuItem", -4);
            AddElementToMenu(menuItems, DocumentType.SPREADSHEET, "AR", EllatroMenuKeys.Spreadsheet, "spreadsheetMenuIcon", -3);
            AddElementToMenu(menuItems, DocumentType.REPORT, "RA", EllatroMenuKeys.Report, "reportMenuIcon", -2);
            AddDataSourceToMenu(menuItems);
            // Adds a separator before the trailing blocks unless the list already ends with one,
            // for example when only the dashboards block and its separator were added.
            if (menuItems.Count > 0 && menuItems.Last().GetType() != typeof(EllatroMenuSeparator)) AddSeparator(menuItems);
            AddNotificationsToMenu(menuItems);
            AddAdministrationToMenu(menuItems);
            AddSettingsToMenu(menuItems);
            return menuItems;
        }

        private void AddDataSourceToMenu(List<EllatroMenuItem> menuItems)
        {
            // Shown only when some permission of the current user starts with the given prefix.
            if (!PermissionService.HavePermissionStartsWith(("ZD"))) return;

            menuItems.Add(new EllatroMenuItem()
            {
                Id = -5,
                NAZWA_WPF = EllatroMenuKeys.DataSource,
                PUBLIC_CALL = EllatroMenuKeys.DataSource,
                ICON = Resources["dataSourceMenuIcon"],
                Command = new DelegateCommand<object>(RaiseMenuItemClick)
            });
        }

        private void AddSeparator(List<EllatroMenuItem> menuItems)
        {
            menuItems.Add(new EllatroMenuSeparator());
        }

        private void AddAdministrationToMenu(List<EllatroMenuItem> menuItems)
        {
            // Only administrators get this submenu, which holds three second-level entries.
            if (!PermissionService.IsAdmin()) return;

            List<EllatroMenuItem> adminMenu = new List<EllatroMenuItem>() {
                    new EllatroMenuItem()
                    {
                        NAZWA_WPF = EllatroMenuKeys.Teams,
                        PUBLIC_CALL = EllatroMenuKeys.Teams,
                        ICON = Resources["teamsItem"],
                        Command = new DelegateCommand<object>(RaiseMenuItemClick),
                        Level = 2
                    },
                    new EllatroMenuItem()
                    {
                        NAZWA_WPF = EllatroMenuKeys.Users,
                        PUBLIC_CALL = EllatroMenuKeys.Users,
                        ICON = Resources["usersItem"],
                        Command = new DelegateCommand<object>(RaiseMenuItemClick),
                        Level = 2
                    },
                        new EllatroMenuItem()
                    {
                        NAZWA_WPF = EllatroMenuKeys.Account,
                        PUBLIC_CALL = EllatroMenuKeys.Account,
                        ICON = Resources["accoutItem"],
                        Command = new DelegateCommand<object>(RaiseMenuItemClick),
                        Level = 2
                    }
                };
            EllatroSubMenuItem administration = new EllatroSubMenuItem(adminMenu, null)
            {
                NAZWA_WPF = EllatroMenuKeys.Administration,
                PUBLIC_CALL = EllatroMenuKeys.Administration,
                ICON = Resources["SettingsMenuItem"]
            };
            menuItems.Add(administration);
        }

        private void AddDashboardsToMenu(List<EllatroMenuItem> menuItems)
        {
            // The submenu starts expanded. The handler is removed before it is added, so repeated
            // rebuilds through RefreshMenu leave one SignalR subscription for this instance.
            if (PermissionService.HaveDashboardPermission(SymbolType.VDashboard, SymbolType.ADashboard))
            {
                EllatroSubMenuItem subMenu = new EllatroSubMenuItem(GetDashboards(), null)
                {
                    Id = -5,
                    NAZWA_WPF = EllatroMenuKeys.Dashboards,
                    PUBLIC_CALL = EllatroMenuKeys.Dashboards,
                    Command = new DelegateCommand<object>(RaiseMenuItemClick),
                    ICON = Resources["dashboardMenuIcon"],
                    IsExpanded = true
                };
                // Only the dashboards submenu is hooked to ChangeExpandState here.
                subMenu.PropertyChanged += ChangeExpandState;
                dashboardsSubMenu = subMenu;
                SignalRClient.Instance.DashboardListChanged -= OnDashboardListChanged;
                SignalRClient.Instance.DashboardListChanged += OnDashboardListChanged;
                menuItems.Add(subMenu);
            }
        }

        private void AddNotificationsToMenu(List<EllatroMenuItem> menuItems)
        {
            if (!PermissionService.HavePermissionStartsWith("PO")) return;
            menuItems.Add(new EllatroMenuItem()
            {
                NAZWA_WPF = EllatroMenuKeys.Notification,
                PUBLIC_CALL = EllatroMenuKeys.Notification,
                ICON = Resources["notificationMenuIcon"],
                Command = new DelegateCommand<object>(RaiseMenuItemClick)
            });
        }

        /// <summary>
        /// When the user has saved documents of this type, the entry becomes a submenu. Its first
        /// child is the group's own entry, so the group view stays reachable, followed by the
        /// documents. For example, two reports give a submenu with three children: Report, then
        /// both documents. With no documents, or when loading them fails, a plain clickable item is
        /// added instead.
        /// </summary>
        private void AddElementToMenu(List<EllatroMenuItem> menuItems, DocumentType documentType, string permissionPrefix, string name, string iconName, int id)
        {
            if (!PermissionService.HavePermissionStartsWith(permissionPrefix))
                return;

            var elements = GetCurentUserUserMenuElements(documentType, name, id);
            if (elements.Count > 0)
            {
                elements.Insert(0, new EllatroMenuItem()
                {
                    NAZWA_WPF = name,
                    PUBLIC_CALL = name,
                    Command = new DelegateCommand<object>(RaiseMenuItemClick),
                    Level = 2,
                    ICON = Resources[iconName],
                }
                );
                menuItems.Add(new EllatroSubMenuItem(elements)
                {
                    Id = id,
                    NAZWA_WPF = name,
                    PUBLIC_CALL = name,
                    ICON = Resources[iconName],
                });
            }
            else
                menuItems.Add(new EllatroMenuItem()
                {
                    Id = id,
                    NAZWA_WPF = name,
                    PUBLIC_CALL = name,
                    ICON = Resources[iconName],
                    Command = new DelegateCommand<object>(RaiseMenuItemClick)
                });
        }

        /// <summary>
        /// Accepts an EllatroMenuItem, a ContentControl whose Tag holds the call name, or a plain
        /// string. Only menu items supply a DocumentId; otherwise "0" is sent. Selection changes
        /// only for menu items whose handler returned true. Nothing is raised when the resolved
        /// call name is empty.
        /// </summary>
        private void RaiseMenuItemClick(object obj)
        {
            string publicCall = "";
            int localId = 0;
            EllatroMenuItem item = null;
            if (obj is EllatroMenuItem)
            {
                item = obj as EllatroMenuItem;
                publicCall = item.PUBLIC_CALL;
                localId = item.DocumentId;
            }

            ContentControl btn = obj as ContentControl;
            if (btn != null)
            {
                publicCall = (string)btn.Tag;
            }

            else
            {
                string btn2 = obj as string;
                if (btn2 != null)
                {
                    publicCall = btn2;
                }
            }
            if (!string.IsNullOrEmpty(publicCall))
            {
                if (MenuItemClick?.Invoke(publicCall, localId.ToString()) ?? false)
                {
                    if (item != null)
                    {
                        ChangeSelectedItem(item);
                    }
                }
            }
        }

        private void ChangeSelectedItem(EllatroMenuItem item)
        {
            // Unmarks the previous item first, so the visual selection never shows two items at
            // once through this method.
            if (selected != null)
                selected.IsSelected = false;
            item.IsSelected = true;
            selected = item;
        }

        /// <summary>
        /// Each saved document becomes a second-level child. Its PUBLIC_CALL is the group name, so
        /// the click handler routes by type and opens the specific document through DocumentId. LP
        /// numbers start at 1 in the order the service returns them. On any exception the error is
        /// logged and an empty list is returned.
        /// </summary>
        private List<EllatroMenuItem> GetCurentUserUserMenuElements(DocumentType documentType, string name, int parentId)
        {
            List<EllatroMenuItem> elements = new List<EllatroMenuItem>();
            try
            {
                var result = DataService.GetCurentUserUserMenuElements(documentType);
                int i = 1;
                foreach (MenuElement element in result)
                {
                    elements.Add(new EllatroMenuItem()
                    {
                        ParentId = parentId,
                        NAZWA_WPF = element.Name,
                        PUBLIC_CALL = name,
                        ICON = Resources["badge"],
                        Command = new DelegateCommand<object>(RaiseMenuItemClick),
                        DocumentId = element.ElementId,
                        Level = 2,
                        LP = i++
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return elements;
        }

        private void ExpandMenu(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                EllatroMenuItem item = sender as EllatroMenuItem;
                // When an item expands while the menu is in Mini or ExpandedPopup view, the menu
                // switches to Expanded so the children become visible.
                if (item.IsExpanded && (hamburger.ViewState == HamburgerMenuViewState.Mini || hamburger.ViewState == HamburgerMenuViewState.ExpandedPopup))
                {
                    hamburger.ViewState = HamburgerMenuViewState.Expanded;
                }
            }
        }

        private void CollapseMenuItems(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                EllatroMenuItem item = sender as EllatroMenuItem;
                // Reacts only to expansion, not collapse. expandFlag stops the Collapse calls
                // inside CollapseItems from re-entering this handler.
                if (item.IsExpanded && !expandFlag)
                {
                    expandFlag = true;
                    CollapseItems(sender);
                    expandFlag = false;
                }
            }
        }

        /// <summary>
        /// For a top-level submenu, collapses every other expanded top-level submenu in MenuList.
        /// For a nested one, collapses every sibling submenu under the same parent. The Where
        /// filter keeps only EllatroSubMenuItem elements, so the foreach cast succeeds.
        /// </summary>
        private void CollapseItems(object sender)
        {
            var sub = sender as EllatroSubMenuItem;
            if (sub == null) return;
            if (sub.Parent == null)
            {
                foreach (EllatroSubMenuItem item in MenuList.Where(x => !x.Equals(sub) && x is EllatroSubMenuItem))
                {
                    if (item.IsExpanded)
                        item.Collapse();
                }
            }
            else
            {
                foreach
                (EllatroSubMenuItem item in sub.Parent.Children.Where(x => !x.Equals(sub) && x is EllatroSubMenuItem))
                {
                    item.Collapse();
                }
            }
        }

        private void ChangeExpandState(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsExpanded")
            {
                EllatroMenuItem item = sender as EllatroMenuItem;
                // Same logic as CollapseMenuItems. This is the handler attached to the dashboards
                // submenu in AddDashboardsToMenu.
                if (item.IsExpanded && !expandFlag)
                {
                    expandFlag = true;
                    CollapseItems(sender);
                    expandFlag = false;
                }
            }
        }

        private void OnDashboardListChanged()
        {
            // Does nothing until a dashboards submenu has been built, for example when the user
            // has no dashboard permission.
            if (dashboardsSubMenu != null)
                RefreshDastboards(dashboardsSubMenu);
        }

        private void RefreshDastboards(EllatroSubMenuItem ellatroSub)
        {
            // The selected child is remembered before Children is replaced, so the selection can
            // be moved onto the rebuilt item.
            var selected = ellatroSub.Children?.FirstOrDefault(x => x.IsSelected);
            ellatroSub.Children = GetDashboards(); ;

            if (selected != null)
            {
                // Matching is by PUBLIC_CALL, which for dashboards holds the dashboard id, so a
                // renamed dashboard stays selected. If the dashboard was removed, no match is
                // found and the field keeps its previous item.
                var selectedItem = ellatroSub.Children?.FirstOrDefault(x => x.PUBLIC_CALL == selected.PUBLIC_CALL);
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = true;
                    this.selected = selectedItem;
                }
            }
        }

        private List<EllatroMenuItem> GetDashboards()
        {
            // Each call builds a new list and replaces Dashboards, so earlier callers keep their
            // old list object.
            Dashboards = new List<EllatroMenuItem>();
            foreach (var bi in DataService.GetDashboards())
            {
                Dashboards.Add(new EllatroMenuItem()
                {
                    ParentId = -5,
                    Level = 2,
                    NAZWA_WPF = bi.Name,
                    PUBLIC_CALL = bi.DashboardId,
                    Command = new DelegateCommand<object>(DashboardItemMenu),
                    ICON = Resources["badge"]
                });
            }
            // Items are sorted by name before numbering. For example, dashboards "Sales" and
            // "Costs" become Costs with LP 1, then Sales with LP 2.
            Dashboards = Dashboards.OrderBy(x => x.NAZWA_WPF).ToList();
            int lp = 1;
            foreach (var dash in Dashboards) dash.LP = lp++;
            // The add entry is appended last, after numbering, so it gets no LP. It appears only
            // for users holding the ADashboard permission.
            if (PermissionService.HaveDashboardPermission(SymbolType.ADashboard))
            {
                Dashboards.Add(new AddDashboardItem()
                {
                    ParentId = -5,
                    Level = 2,
                    NAZWA_WPF = "",
                    PUBLIC_CALL = "",
                    Command = new DelegateCommand<object>(DashboardItemMenu),
                    ICON = Resources["badge"]
                });
            }
            return Dashboards;
        }
    }
}
