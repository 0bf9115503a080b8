/*
 * Dialog for editing data source parameters of four kinds: SQL query, JSON query, header and path
 * parameters. Each IParameter is wrapped in an SmParameter for grid binding. The window is its own
 * DataContext and exposes two commands for cell editor buttons. Expression values are edited in a
 * separate code-built expression editor, and an expression parameter can instead be given a fixed
 * list of strings through a floating value-list dialog. Saving rebuilds Parameters as new
 * parameter objects of the original concrete types. Cancelling leaves Parameters as the list that
 * was passed in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.Data;
using DevExpress.DataAccess;
using DevExpress.Mvvm;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraReports.Parameters;
using Weldemex.BI.Framework;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.DataProcessing;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.ExpressionEditor;
using DevExpress.Xpf.Grid;
using Weldemex.BI.UserControls;
using Thickness = System.Windows.Thickness;
using Expression = DevExpress.DataAccess.Expression;

namespace Weldemex.BI.Adhoc.View
{
    /// <inheritdoc cref="DXWindow" />
    /// <summary>Logika interakcji dla klasy EditParametersView.xaml</summary>
    public partial class EditParametersView : DXWindow
    {
        public EditParametersView(List<IParameter> parameters)
        {
            InitializeComponent();

            // Both commands act on SelectedParameter and do nothing unless it is set and holds an
            // expression.
            ButtonEditClickCommand = new DelegateCommand<Object>(PART_Editor_DefaultButtonClick);
            MultipleListCommand = new DelegateCommand<Object>(PART_Editor_MultipleListCommandClick);
            Parameters = parameters;
            // Edits go to these wrappers. Parameters keeps the caller's list until Save replaces
            // it.
            List = parameters.Select(x => new SmParameter(x)).ToList();

            DataContext = this;
            // If assigning the owner throws, the exception is swallowed and the window opens
            // without being centered on an owner.
            try
            {
                Owner = OwnerWindow.Current;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch(Exception)
            {
            }
        }

        private void PART_Editor_MultipleListCommandClick(object obj)
        {
            if (SelectedParameter is null) return;
            if (!SelectedParameter.IsExpression) return;
            IEnumerable<string> list = new List<string>();
            // An existing string sequence pre-fills the list. Any other value starts the list
            // empty.
            if (SelectedParameter.Value is IEnumerable<string>)
                list = SelectedParameter.Value as IEnumerable<string>;
            var selectList = new ValueListUC(list);
            DialogClosedDelegate del = dialogResult =>
            {
                // dialogResult is nullable, and only an explicit true applies the chosen values.
                if (dialogResult == true)
                {
                    // Opening the cell editor first ensures ActiveEditor exists to receive the new
                    // value.
                    grid.View.ShowEditor();
                    var values = selectList.Items.Values;
                    // This temporary multi-value parameter only carries the values array. Its name
                    // is never used beyond this block.
                    var p1 = new Parameter()
                    {
                        Name = "par1",
                        MultiValue = true,
                        Value = values.ToArray()
                    };
                    SelectedParameter.Value = p1.Value;
                    // After this the parameter holds a plain string array and is no longer an
                    // expression, so neither editor button command will act on it again.
                    SelectedParameter.IsExpression = false;
                    SelectedParameter.Type = typeof(string[]);
                    grid.View.ActiveEditor.EditValue = p1.Value;
                }
            };

            // The 400 by 300 floating dialog is anchored to the active cell editor. The closure
            // above runs when the dialog closes.
            FloatingContainer.ShowDialogContent(selectList, grid.View.ActiveEditor, new Size(400, 300),
                new FloatingContainerParameters
                {
                    ClosedDelegate = del,
                    Title = "Podaj wartości",
                    ContainerFocusable = false
                });
        }

        /// <summary>
        /// Builds a modal expression editor window in code: a two-row grid with the editor filling
        /// the top row and Save and Cancel in an auto-height bottom row. Save executes the editor's
        /// SaveCommand only when it can execute. Otherwise an error is shown and the window stays
        /// open, so ShowDialog returns true only after a successful save.
        /// </summary>
        private void PART_Editor_DefaultButtonClick(object param)
        {
            if (SelectedParameter is null) return;
            if (!SelectedParameter.IsExpression) return;
            var expr = SelectedParameter.Value as Expression;
            var editor = new ExpressionEditorControl();
            editor.EditValue = expr.ExpressionString;
            Grid LayoutRoot = new Grid();
            DXWindow dxWindow = new DXWindow
            {
                Content = LayoutRoot,
                Height = 500,
                Width = 700,
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Title = "Edytor wyrażeń"
            };

            SimpleButton SaveBtn = new SimpleButton
            {
                Height = 25,
                Width = 90,
                Content = "Zapisz",
                Margin = new Thickness(5)
            };
            SaveBtn.Click += (s, e) =>
            {
                if (editor.SaveCommand.CanExecute(null))
                {
                    editor.SaveCommand.Execute(null);
                    dxWindow.DialogResult = true;
                    dxWindow.Close();
                }
                else
                    ErrorInfoView.Show("Nie można zapisać zmian, wyrażenie zawiera błędy.", dxWindow);
            };
            Grid.SetRow(SaveBtn, 1);
            SimpleButton CancelBtn = new SimpleButton
            {
                Height = 25,
                Width = 90,
                Content = "Anuluj",
                Margin = new Thickness(5)
            };
            CancelBtn.Click += (s, e) => { dxWindow.Close(); };
            var panel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(5, 5, 15, 15),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Right
            };
            panel.Children.Add(SaveBtn);
            panel.Children.Add(CancelBtn);
            Grid.SetRow(panel, 1);
            LayoutRoot.RowDefinitions.Add(new RowDefinition());
            LayoutRoot.RowDefinitions.Add(new RowDefinition {Height = System.Windows.GridLength.Auto});
            LayoutRoot.Children.Add(editor);
            LayoutRoot.Children.Add(panel);

            var res = dxWindow.ShowDialog();
            if (res == true)
            {
                // Because the parameter is an expression, setting DisplayText reparses the text
                // into a new Expression and restores its result type.
                SelectedParameter.DisplayText = editor.EditValue;
                // Clearing and restoring CurrentColumn moves grid focus off the column and back,
                // so the focused cell is re-entered with the new text.
                var col = grid.CurrentColumn;
                grid.CurrentColumn = null;
                grid.CurrentColumn = col;
            }
        }

        public List<SmParameter> List { get; private set; }

        public List<IParameter> Parameters { get; internal set; }
        public SmParameter SelectedParameter { get; set; }

        public ICommand ButtonEditClickCommand { get; private set; }

        public ICommand MultipleListCommand { get; private set; }

        private void PART_Editor_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            var data = (sender as ButtonEdit).DataContext as EditGridCellData;

            if (data != null)
            {
            }
        }

        /// <summary>Zapisz</summary>
        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            // Conversion throws for an unsupported parameter type before DialogResult is set, and
            // the window then stays open.
            Parameters = List.Select(x => x.GetDevExpressParameter()).ToList();
            DialogResult = true;
            Close();
        }

        /// <summary>Anuluj</summary>
        private void SimpleButton_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void PART_Editor_EditValueChanging(object sender, EditValueChangingEventArgs e)
        {
        }
    }

    /// <summary>
    /// Bindable wrapper around one parameter. Value, IsExpression, DisplayText and
    /// ExpressionResultType raise change notifications through BindableBase, and Name is fixed at
    /// construction. DisplayText acts as the source of Value: every assignment to it rewrites
    /// Value.
    /// </summary>
    public class SmParameter : BindableBase
    {
        public SmParameter(IParameter parameter)
        {
            // The concrete runtime type is remembered so GetDevExpressParameter can rebuild the
            // same kind of parameter.
            ParameterType = parameter.GetType();
            Type = parameter.Type;
            Name = parameter.Name;
            Value = parameter.Value;
            // IsExpression is set before DisplayText so that the DisplayText setter reparses the
            // text into an expression.
            if (Value is Expression e)
            {
                IsExpression = true;
                ExpressionResultType = e.ResultType;
                DisplayText = ParameterHelper.ConvertValueToString(Value);
            }
            else
                DisplayText = Value?.ToString();
        }

        public Type ParameterType { get; set; }

        public object Value
        {
            get { return GetProperty(() => Value); }
            set { SetProperty(() => Value, value); }
        }

        public string Name { get; }

        public Type Type { get; set; }

        public bool IsExpression
        {
            get { return GetProperty(() => IsExpression); }
            set { SetProperty(() => IsExpression, value); }
        }

        public string DisplayText
        {
            get { return GetProperty(() => DisplayText); }
            set
            {
                SetProperty(() => DisplayText, value);
                if (IsExpression)
                {
                    // A null text becomes empty by re-entering this setter once, so the conversion
                    // below never receives null.
                    if (DisplayText is null)
                        DisplayText = string.Empty;
                    // The text is converted using the parameter's Type, and the stored
                    // ExpressionResultType is then applied to the new expression object.
                    Value = ParameterHelper.ConvertFrom(DisplayText, Type, null);
                    (Value as Expression).ResultType = ExpressionResultType;
                }
                else
                    Value = DisplayText;
            }
        }

        public Type ExpressionResultType
        {
            get { return GetProperty(() => ExpressionResultType); }
            set { SetProperty(() => ExpressionResultType, value); }
        }

        /// <summary>
        /// Maps ParameterType back to one of four DevExpress parameter classes, using the current
        /// Name, Type and Value. Any other type throws.
        /// </summary>
        internal IParameter GetDevExpressParameter()
        {
            if (ParameterType == typeof(DevExpress.DataAccess.Sql.QueryParameter))
                return new DevExpress.DataAccess.Sql.QueryParameter(Name, Type, Value);
            if (ParameterType == typeof(DevExpress.DataAccess.Json.QueryParameter))
                return new DevExpress.DataAccess.Json.QueryParameter(Name, Type, Value);
            if (ParameterType == typeof(DevExpress.DataAccess.Json.HeaderParameter))
                return new DevExpress.DataAccess.Json.HeaderParameter(Name, Type, Value);
            if (ParameterType == typeof(DevExpress.DataAccess.Json.PathParameter))
                return new DevExpress.DataAccess.Json.PathParameter(Name, Type, Value);
            throw new Exception("Nieznany typ parametru.");
        }

        /// <summary>
        /// Raises PropertyChanged for an arbitrary property name so that bindings on that property
        /// refresh.
        /// </summary>
        internal void Notify(string v)
        {
            RaisePropertyChanged(v);
        }
    }
}
