/*
 * Input dialog that takes a GetValueViewModel as its data context, lets that view model close it
 * through CloseAction, and puts keyboard focus in valueBox.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using Weldemex.BI.ViewModel;

namespace Weldemex.BI.View
{
	/// <summary>
	/// Логика взаимодействия для GetValueView.xaml
	/// </summary>
	public partial class GetValueView : DXWindow
	{
		public GetValueView()
		{
			this.InitializeComponent();
		}

		public GetValueView(GetValueViewModel viewModel)
		{
			this.InitializeComponent();
			this.DataContext = viewModel;
			viewModel.CloseAction = this.Close;
			valueBox.Focus();
		}

		public GetValueView(GetValueViewModel viewModel, string editedValue)
		{
			this.InitializeComponent();
			this.DataContext = viewModel;
			// Seeds the view model with the text being edited before the window is shown.
			viewModel.Value = editedValue;
			viewModel.CloseAction = this.Close;
			valueBox.Focus();
		}
	}
}
