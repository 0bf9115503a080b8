/*
 * Hosts the application's main window, which holds the analysis, report, spreadsheet,
 * notification, data-source and browser-based dashboard modules in tabs and routes menu clicks to
 * them. The constructor wires the menu events and starts a background worker that preloads
 * referenced assemblies and the Polish DevExpress resource DLLs and checks the server connection.
 * When the worker completes, the module panels are built, placed into their tabs, and ReadyToShow
 * is raised. Each Open method checks a permission, optionally loads and confirms a document, then
 * selects its tab. Each Close callback handed to a module switches back to the empty tab. Closing
 * the window asks for confirmation, logs out and shuts the application down.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using Weldemex.BI.Adhoc;
using Weldemex.BI.Dashboard;
using Weldemex.BI.Framework;
using Weldemex.BI.Model;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Data.View;
using Weldemex.BI.Notifications;
using Weldemex.BI.Report.View;
using Weldemex.BI.Spreadsheet.View;
using Weldemex.BI.UserControls;
using Weldemex.BI.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.View
{
    public partial class MainMenuHamburgerView : DXWindow, IMainMenuView
    {
        /// <summary>
        /// Created in the constructor and used as the window's DataContext.
        /// </summary>
        public MainMenuHamburgerViewModel viewModel;
        /// <summary>
        /// Raised once, with null arguments, after every module tab has received its content in
        /// Worker_RunWorkerCompleted.
        /// </summary>
        public event ReadyToShowDelegate ReadyToShow;

        /// <summary>
        /// The module panels are assigned only in Worker_RunWorkerCompleted and stay null until the
        /// background worker finishes.
        /// </summary>
        private LayoutPanel adhoc = null;
        private LayoutPanel raporty = null;
        private LayoutPanel arkusze = null;
        private LayoutPanel dashboard = null;
        private LayoutPanel notifications = null;
        private LayoutPanel dataSources = null;

        /// <summary>
        /// Set the first time OpenNotifications runs and cleared by CloseNotifications. Layout
        /// restore and data refresh therefore happen on the first open after each close, not on
        /// every repeated open.
        /// </summary>
        private bool NotificationsUCIsOpen = false;

        public MainMenuHamburgerView()
        {
            Log.Trace("Główne okno aplikacji.");

            InitializeComponent();

            // The menu handlers call the Open methods, which rely on panel fields that exist only
            // after the worker started by InitApp completes.
            Menu.ViewModel.AddDashboardItemMenuClick += ViewModel_AddDashboardItemMenuClick;
            Menu.ViewModel.DashboardItemMenuClick += Menu_DashboardItemMenuClick;
            Menu.ViewModel.MenuItemClick += Menu_MenuItemClick;

            // Returns at once; the loading runs on a worker thread while construction continues.
            InitApp();

            Loaded += MainMenuHamburgerView_Loaded;
            DataContext = viewModel = new MainMenuHamburgerViewModel();
            Menu.Version = LocalInfo.AppVersion;
            Title = LocalInfo.ApplicationExeName;
            // Opens the default dashboard once the menu has loaded. If the dashboard panel does
            // not exist yet, OpenWebBrowser does nothing and returns false.
            Menu.Loaded += Menu_Loaded;
        }

        /// <summary>
        /// Passed as a callback to the data-sources view. It dispatches on the entity's runtime
        /// type; an entity that is none of the three types is ignored.
        /// </summary>
        private void OpenDocument(SmEntity smEntity)
        {
            Log.Trace("Otwórz " + smEntity.Name + ".");

            if (smEntity is Analysis) OpenAnalysis(smEntity.Id);
            else if (smEntity is Weldemex.BI.Data.Model.Spreadsheet) OpenSpreadsheet(smEntity.Id);
            else if (smEntity is Weldemex.BI.Data.Model.Report) OpenReports(smEntity.Id);
        }

        private void ViewModel_AddDashboardItemMenuClick()
        {
            // A fresh GUID on each click gives every designer session its own URL of the form
            // "Designer/Index/" plus the GUID string.
            var url = "Designer/Index/" + Guid.NewGuid().ToString();
            OpenWebBrowser("Dashboard", url);
        }

        private void Menu_Loaded(object sender, RoutedEventArgs e)
        {
            OpenDefaultDashboard();
        }

        private void MainMenuHamburgerView_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means OwnerWindow.Current is set only on the first Loaded, even
            // if the window is reloaded later.
            Loaded -= MainMenuHamburgerView_Loaded;
            OwnerWindow.Current = this;
        }

        private void OpenDefaultDashboard()
        {
            if (Menu.ViewModel.Dashboards.Any())
            {
                // Prefers the dashboard matching DataService.DefaultDashboard, otherwise the first
                // one. Example: with dashboards "A" and "B" and default "B", B is selected and
                // "Home/Index/B" opens; with default "C", A is used. The Any() check keeps this
                // branch from running on an empty list.
                var dashboard = Menu.ViewModel.Dashboards.FirstOrDefault(x => x.PUBLIC_CALL == DataService.DefaultDashboard) ?? Menu.ViewModel.Dashboards.FirstOrDefault();

                dashboard.IsSelected = true;
                var url = "Home/Index/" + dashboard.PUBLIC_CALL;
                OpenWebBrowser("Dashboard", url);
            }
        }

        /// <summary>
        /// The IMainMenuView members are implemented explicitly and forward to the window's own
        /// Focus, Activate and Show.
        /// </summary>
        void IMainMenuView.Focus() => Focus();
        void IMainMenuView.Activate() => base.Activate();
        void IMainMenuView.Show() => base.Show();

        /// <summary>
        /// Handlers attached through the interface go straight onto the window's Loaded event.
        /// </summary>
        event RoutedEventHandler IMainMenuView.Loaded
        {
            add { Loaded += value; }
            remove { Loaded -= value; }
        }

        /// <summary>
        /// The Close methods are handed to the modules as callbacks. They leave the panels in place
        /// and only select the empty tab.
        /// </summary>
        public void CloseAdhoc()
        {
            Log.Trace("Zamknij moduł analiz.");
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabEmpty);
        }

        public void CloseArkusze()
        {
            Log.Trace("Zamknij moduł arkuszy.");
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabEmpty);
        }

        /// <summary>
        /// Unlike the other Close methods, this one also clears the dashboard browser content
        /// before switching to the empty tab.
        /// </summary>
        public void CloseBrowser()
        {
            Log.Trace("Zamknij przeglądarkę.");
            (dashboard.Content as Weldemex.BI.Dashboard.MainWindowUC).Clear();
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabEmpty);
        }

        public void CloseRaporty()
        {
            Log.Trace("Zamknij moduł raportów.");
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabEmpty);
        }

        public void CloseNotifications()
        {
            Log.Trace("Zamknij moduł powiadomień.");
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabEmpty);
            // Resetting the flag makes the next OpenNotifications restore the layout and refresh
            // the data again.
            NotificationsUCIsOpen = false;
        }

        public void CloseDataSources()
        {
            Log.Trace("Zamknij moduł źródeł danych.");
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tabEmpty);
        }

        /// <summary>
        /// If no user signs in, the application shuts down. Otherwise the current user and the
        /// server URL are refreshed while a waiting indicator shows, and only then is the window
        /// displayed.
        /// </summary>
        public void ShowLoginView()
        {
            if (!Main.TrySignIn())
            {
                Log.Trace("Zamykanie aplikacji, nie wybrano użytkownika.");
                Main.Current.Shutdown();
            }
            else
            {
                ShowWaitingRings.Show(() =>
                {
                    DataService.RefreshCurrentUser();
                    SetServerAppUrl();
                    Show();
                });
            }
        }

        public void SetServerAppUrl()
        {
            Menu.ServerApp = LocalInfo.ServerApp;
        }

        public void OpenAttachedDocument(NotificationAttachment attachment)
        {
            Log.Trace($"Otwórz załącznik {attachment.Type}.");

            // An attachment type not listed here throws NotImplementedException back to the
            // notifications module that invoked this callback.
            switch (attachment.Type)
            {
                case AttachmentType.ADHOC: OpenAnalysis(attachment.DocumentId); break;
                case AttachmentType.RAPORT: OpenReports(attachment.DocumentId); break;
                case AttachmentType.ARKUSZ: OpenSpreadsheet(attachment.DocumentId); break;
                default: throw new NotImplementedException();
            }
        }

        private void InitApp()
        {
            try
            {
                BackgroundWorker workerResources = new BackgroundWorker();
                workerResources.DoWork += new DoWorkEventHandler(WorkerResources_DoWork);
                workerResources.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
                workerResources.RunWorkerAsync();
            }
            catch (Exception e)
            {
                // Catches only failures in creating or starting the worker. Exceptions raised
                // inside the work itself are handled in WorkerResources_DoWork.
                ErrorInfoView.Show(e);
            }
        }

        private void WorkerResources_DoWork(object sender, DoWorkEventArgs e)
        {
            // Exceptions are logged and swallowed, so RunWorkerCompleted still fires and the
            // panels are still built. A failure in one step skips the steps after it.
            try
            {
                LoadReferencedAssembly();
                LoadResourcesPL();
                Main.CheckServerConnection();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        private static void LoadReferencedAssembly()
        {
            Log.Trace("Ładowanie plików dll.");
            LoadReferencedAssembly(Assembly.GetEntryAssembly());
        }

        /// <summary>
        /// Walks the reference graph depth-first. Each reference whose full name (name, version,
        /// culture, key) is not yet in the AppDomain is loaded and then walked in turn; references
        /// already loaded are not descended into. Because the catch wraps the whole loop, a failed
        /// load ends the loop at that level, while its caller's loop carries on.
        /// </summary>
        private static void LoadReferencedAssembly(Assembly assembly)
        {
            try
            {
                var assemblies = assembly.GetReferencedAssemblies();
                foreach (var assemblyName in assemblies)
                {
                    bool assemblyLoaded = AppDomain.CurrentDomain.GetAssemblies().Any(a => a.FullName == assemblyName.FullName);
                    if (assemblyLoaded == false)
                    {
                        var loadedAssembly = Assembly.Load(assemblyName);
                        LoadReferencedAssembly(loadedAssembly);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// The list is never read. The effect is loading every *.dll in the "pl" folder beside the
        /// executing assembly; if the folder is missing, nothing happens.
        /// </summary>
        private static void LoadResourcesPL()
        {
            Log.Trace("Ładowanie tłumaczeń DevExpress.");

            var assemblies = new List<Assembly>();

            string plresourcesfolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            plresourcesfolder = plresourcesfolder + "\\pl";
            if (Directory.Exists(plresourcesfolder))
            {
                string[] files = Directory.GetFiles(plresourcesfolder, "*.dll");

                foreach (string file in files)
                    assemblies.Add(Assembly.LoadFile(file));
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the thread that started it, here the UI thread, which is
        /// where the panels and controls can be created.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Log.Trace("Wstępne ładowanie modułów.");

            adhoc = NewPanel(EllatroMenuKeys.Adhoc, new Weldemex.BI.Adhoc.MainWindowUC(CloseAdhoc));
            raporty = NewPanel(EllatroMenuKeys.Report, new Weldemex.BI.Report.View.MainWindowUC(CloseRaporty));
            arkusze = NewPanel(EllatroMenuKeys.Spreadsheet, new Weldemex.BI.Spreadsheet.View.MainWindowUC(CloseArkusze));
            // Besides its close callback, the notifications view gets OpenAttachedDocument. The
            // data-sources view gets this window and OpenDocument, so documents opened from these
            // modules go through the same permission checks.
            notifications = NewPanel(EllatroMenuKeys.Notification, new Weldemex.BI.Notifications.NotificationsUC(CloseNotifications, OpenAttachedDocument));
            dataSources = NewPanel(EllatroMenuKeys.DataSource, new Weldemex.BI.Data.View.DataSourceMainViewUC(this, CloseDataSources, OpenDocument));

            // The dashboard uses its own panel type instead of NewPanel because its Close and
            // Refresh events must be wired. The local variable shadows the field, which is
            // assigned just below.
            var dashboard = new Weldemex.BI.Dashboard.MainWindowLayoutPanel()
            {
                Caption = EllatroMenuKeys.Dashboards,
                ShowPinButton = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Content = new Weldemex.BI.Dashboard.MainWindowUC()
            };

            this.dashboard = dashboard;
            dashboard.Close += CloseBrowser;
            dashboard.Refresh += RefreshBrowser;

            tabAdHoc.Content = adhoc;
            tabRaporty.Content = raporty;
            tabArkusze.Content = arkusze;
            tabDashboard.Content = dashboard;
            tabNotifications.Content = notifications;
            tabZrodlaDanych.Content = dataSources;

            // Raised last, so listeners see every tab populated.
            ReadyToShow?.Invoke(this, null);
        }

        /// <summary>
        /// Builds a stretched panel without a pin button around a module's root control.
        /// </summary>
        private LayoutPanel NewPanel(string caption, object content)
        {
            var panel = new LayoutPanel()
            {
                Caption = caption,
                ShowPinButton = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Content = content
            };

            return panel;
        }

        private void RefreshBrowser()
        {
            (this.dashboard.Content as Weldemex.BI.Dashboard.MainWindowUC).Reload();
        }

        /// <summary>
        /// If a dashboard id is given, the dashboard tab is not selected, and the browser already
        /// shows "Home/Index/" plus that id, the tab is reselected without reloading. Example: with
        /// id "X" while on the reports tab and the browser at Home/Index/X, only the tab switches.
        /// In every other case, including when the dashboard tab is already selected, the URL is
        /// loaded again.
        /// </summary>
        private bool Menu_DashboardItemMenuClick(string obj, string dashboardName)
        {
            if (!string.IsNullOrEmpty(obj) && tabControl.SelectedIndex != tabControl.Items.IndexOf(tabDashboard) && (dashboard.Content as Weldemex.BI.Dashboard.MainWindowUC).IsActiveUrl("Home/Index/" + obj))
            {
                Activate(tabDashboard);
                return true;
            }
            else
                return OpenWebBrowser("Dashboard", "Home/Index/" + obj);
        }

        /// <summary>
        /// For analyses, reports and spreadsheets, id must be numeric, because int.Parse throws on
        /// anything else. For browser pages, the menu key becomes the panel caption. Logout and
        /// unknown keys return false.
        /// </summary>
        private bool Menu_MenuItemClick(string obj, string id)
        {
            switch (obj)
            {
                case (EllatroMenuKeys.Adhoc): return OpenAnalysis(int.Parse(id));
                case (EllatroMenuKeys.Report): return OpenReports(int.Parse(id));
                case (EllatroMenuKeys.Spreadsheet): return OpenSpreadsheet(int.Parse(id));
                case (EllatroMenuKeys.Account): return OpenWebBrowser(obj, "Admin/License");
                case (EllatroMenuKeys.Teams): return OpenWebBrowser(obj, "Admin/Teams");
                case (EllatroMenuKeys.Users): return OpenWebBrowser(obj, "Admin/Users");
                case (EllatroMenuKeys.Dashboards): return OpenWebBrowser(obj, "Home/Index/" + id);
                case (EllatroMenuKeys.Notification): return OpenNotifications();
                case (EllatroMenuKeys.Profile): return OpenWebBrowser(obj, "Identity/Account/Settings");
                case (EllatroMenuKeys.Logout): Logout(); break;
                case (EllatroMenuKeys.DataSource): return OpenDataSources();
            }
            return false;
        }

        private bool OpenDataSources()
        {
            // Without the permission, a message is shown and the tab is not switched.
            if (!PermissionService.HavePermissionStartsWith("ZD"))
            {
                InfoView.Show("Nie masz uprawnień do modułu źródeł danych.");
                return false;
            }
            Activate(tabZrodlaDanych);

            return true;
        }

        private void Logout()
        {
            // Goes through OnClosing, so the user can still cancel and keep the window open.
            Close();
        }

        private bool OpenWebBrowser(string caption, string url)
        {
            Log.Trace("Otwórz " + caption + ".");

            // Returns false before the worker has created the dashboard panel.
            if (dashboard != null)
            {
                (this.dashboard.Content as Weldemex.BI.Dashboard.MainWindowUC).Refresh(url);
                // The caption is changed to the menu key, so the shared browser panel shows which
                // page it holds.
                dashboard.Caption = caption;
                Activate(tabDashboard);

                return true;
            }

            return false;
        }

        private bool OpenNotifications()
        {
            if (PermissionService.HavePermissionStartsWith("PO"))
            {
                Log.Trace("Otwórz moduł powiadomień.");
                if (!NotificationsUCIsOpen)
                {
                    NotificationsUCIsOpen = true;
                    (notifications.Content as Weldemex.BI.Notifications.NotificationsUC).RestoreLayout();
                    (notifications.Content as Weldemex.BI.Notifications.NotificationsUC).ViewModel.Refresh();
                }
                Activate(tabNotifications);
                return true;
            }
            else
            {
                InfoView.Show("Nie masz uprawnień do modułu powiadomień.");
                return false;
            }
        }

        private void Activate(DXTabItem tab)
        {
            tabControl.SelectedIndex = tabControl.Items.IndexOf(tab);
        }

        /// <summary>
        /// An id of 0 only shows the module tab. A nonzero id is looked up without data, where null
        /// is treated as no access, and the user must confirm before the analysis opens. Declining
        /// returns false and leaves the current tab selected.
        /// </summary>
        private bool OpenAnalysis(int documentId)
        {
            if (!PermissionService.HavePermissionStartsWith("AN"))
            {
                InfoView.Show("Nie masz uprawnień do modułu analiz.");
                return false;
            }
            else
            {
                if (documentId != 0)
                {
                    var analysis = DataService.GetAnalysisWithoutData(documentId);
                    if (analysis == null)
                    {
                        InfoView.Show("Nie masz uprawnień do tej analizy.");
                        return false;
                    }
                    else
                    {
                        var result = new QuestionView($"Czy otworzyć \"{analysis.Name}\"?").ShowDialog();
                        // ShowDialog returns a nullable bool, so both false and null count as a
                        // refusal.
                        if (result != true)
                            return false;
                    }

                    (adhoc.Content as Weldemex.BI.Adhoc.MainWindowUC).viewModel.Open(analysis);
                }

                Activate(tabAdHoc);
                return true;
            }
        }

        private bool OpenReports(int documentId)
        {
            if (!PermissionService.HavePermissionStartsWith("RA"))
            {
                InfoView.Show("Nie masz uprawnień do modułu raportów.");
                return false;
            }
            else
            {
                if (documentId != 0)
                {
                    // Reports come back as a list; an empty list means no access, and the first
                    // entry's name is used in the question.
                    var resultReports = DataService.GetReportWithoutData(documentId, null);
                    if (resultReports.Count == 0)
                    {
                        InfoView.Show("Nie masz uprawnień do tego raportu.");
                        return false;
                    }
                    else
                    {
                        var result = new QuestionView($"Czy otworzyć \"{resultReports[0].Name}\"?").ShowDialog();
                        if (result != true)
                            return false;
                    }
                }

                Log.Trace($"Otwórz moduł raportów id = {documentId}.");

                // The id is checked again because the log line sits between the confirmation and
                // the open call. An id of 0 just shows the reports tab.
                if (documentId != 0)
                    (raporty.Content as Weldemex.BI.Report.View.MainWindowUC).viewModel.OpenReport(documentId);

                Activate(tabRaporty);
                return true;
            }
        }

        private bool OpenSpreadsheet(int documentId)
        {
            if (!PermissionService.HavePermissionStartsWith("AR"))
            {
                InfoView.Show("Nie masz uprawnień do modułu arkuszy.");
                return false;
            }
            else
            {
                if (documentId != 0)
                {
                    // Follows the same pattern as OpenAnalysis: null means no access, confirmation
                    // is required, and an id of 0 only switches the tab.
                    var spreadsheet = DataService.GetSpreadsheetWithoutData(documentId);
                    if (spreadsheet == null)
                    {
                        InfoView.Show("Nie masz uprawnień do tego arkusza.");
                        return false;
                    }
                    else
                    {
                        var result = new QuestionView($"Czy otworzyć \"{spreadsheet.Name}\"?").ShowDialog();
                        if (result != true)
                            return false;
                    }
                }

                Log.Trace($"Otwórz moduł arkuszy id = {documentId}.");

                if (documentId != 0)
                    (arkusze.Content as Weldemex.BI.Spreadsheet.View.MainWindowUC).viewModel.Open(documentId);

                Activate(tabArkusze);
                return true;
            }
        }

        /// <summary>
        /// Shuts down the whole application when the main window closes, before the base handler
        /// runs.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            Main.Current.Shutdown();
            base.OnClosed(e);
        }

        /// <summary>
        /// Reached both from the window's close button and from Logout. Only a confirmed close logs
        /// the user out; a cancelled one sets e.Cancel and leaves the session in place.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            Log.Trace("Pytanie czy zamknąć główne okno aplikacji.");

            var result = new QuestionView($"Czy chcesz zamknąć aplikację?").ShowDialog();
            if (result != true)
                e.Cancel = true;

            if (!e.Cancel)
                AuthenticateService.Logout();
            base.OnClosing(e);
        }
    }
}
