/*
 * Shows a splash window while the main menu view is built, then hands over to that view.
 * ReadyToShow starts a 500 ms opacity fade, and when the fade completes the splash closes and the
 * login view is shown. A failure in the constructor only closes the splash, but a failure after
 * the fade shuts the application down.
 */
using DevExpress.Xpf.Editors;
using Weldemex.BI.Framework;
using Weldemex.BI.View;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Weldemex.BI
{
	public partial class WinSplash : Window
	{
		private IMainMenuView mainWindow;
		public WinSplash()
		{
			InitializeComponent();
			OwnerWindow.Current = this;
			try
			{
				Main.LoadTheme();
				txWersja.Text = Main.GetVersion();
				mainWindow = new MainMenuHamburgerView();
				mainWindow.ReadyToShow += mainWindow_ReadyToShow;
			}
			catch (Exception e)
			{
				Log.Error(e);
				this.Close();
			}
		}

		private void mainWindow_ReadyToShow(object sender, EventArgs args)
		{
			try
			{
				Storyboard sb = new Storyboard();
				DoubleAnimation da = new DoubleAnimation() { From = 1.0, To = 0.0, Duration = new Duration(TimeSpan.FromMilliseconds(500)) };
				Storyboard.SetTarget(da, this);
				Storyboard.SetTargetProperty(da, new PropertyPath(Window.OpacityProperty));
				sb.Children.Add(da);
				sb.Completed += sb_CompletedAsync;
				sb.Begin();
			}
			catch (Exception e)
			{
				Log.Error(e);
			}
		}

		private void sb_CompletedAsync(object sender, EventArgs e)
		{
			try
			{
				Close();
				// The handler is subscribed before ShowLoginView so the Loaded event raised by
				// showing the window is not missed.
				mainWindow.Loaded += MainWindow_Loaded;
				mainWindow.ShowLoginView();
			}
			catch (Exception ex)
			{
				Log.Error(ex);
				Application.Current.Shutdown();
			}
		}
		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			// The handler unsubscribes first so that activation happens only on the first load.
			mainWindow.Loaded -= MainWindow_Loaded;
			mainWindow.Activate();
		}
	}
}
