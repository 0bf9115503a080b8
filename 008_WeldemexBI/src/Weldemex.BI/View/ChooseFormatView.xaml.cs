/*
 * Dialog window bound to a ChooseFormatViewModel, which closes it through CloseAction with a
 * result that becomes the window's DialogResult.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using Weldemex.BI.ViewModel;

namespace Weldemex.BI.View
{
	/// <summary>
	/// Логика взаимодействия для ChooseFormatView.xaml
	/// </summary>
	public partial class ChooseFormatView : DXWindow
	{
		private readonly ChooseFormatViewModel viewModel;

		public ChooseFormatView(ChooseFormatViewModel model)
		{
			this.InitializeComponent();
			
			viewModel = model;
			this.DataContext = viewModel;
			viewModel.CloseAction = Close;
		}

		private void Close(bool result)
		{
			// This result is what ShowDialog returns.
			this.DialogResult = result;
			this.Close();
		}
	}
}
