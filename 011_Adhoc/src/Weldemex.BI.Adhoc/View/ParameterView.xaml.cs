/*
 * Shows a dialog with one labelled editor per DevExpress parameter and writes the edited values
 * back into those same parameter objects. The constructor stores the list, the refresh callback
 * and the data source id, then builds the editors. The editor kind follows each parameter's .NET
 * type. Each editor's Tag holds the parameter name, and that name is the only link
 * ChangeParameter_Click uses to find the parameter to update. Reset rebuilds the editors from
 * parameters fetched fresh from the data source but leaves the stored list as it is; only the
 * change handler calls the refresh callback.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using Weldemex.BI.Data;
using Weldemex.BI.Framework;
using Weldemex.BI.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Weldemex.BI.Adhoc.View
{
    /// <summary>
    /// Logika interakcji dla klasy ParameterView.xaml
    /// </summary>
    public partial class ParameterView
    {
        public int DataSourceId { get; private set; }
        /// <summary>
        /// The caller's list reference is kept, so ChangeParameter_Click assigns values on the very
        /// parameter objects the caller passed in.
        /// </summary>
        private readonly System.Collections.Generic.List<DevExpress.Data.IParameter> parameters;
        /// <summary>
        /// Invoked at the end of ChangeParameter_Click, whether or not writing the values
        /// succeeded.
        /// </summary>
        private readonly System.Action refresh;

        public ParameterView(System.Collections.Generic.List<DevExpress.Data.IParameter> parameters, int dataSourceId, System.Action refresh)
        {
            InitializeComponent();
            this.parameters = parameters;
            this.refresh = refresh;
            this.DataSourceId = dataSourceId;

            this.Title = @"Parametry";
            RefreshParameterList(parameters);
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            this.Owner = OwnerWindow.Current;
        }

        private void RefreshParameterList(System.Collections.Generic.List<DevExpress.Data.IParameter> parameters)
        {
            // Counts the LayoutItem children and removes that many from index 0. This clears
            // exactly the parameter editors only because InsertParameterEditors always puts them
            // at the front of the group, ahead of any other children.
            int parametersCount = this.parameterGroup.Children.Cast<UIElement>().Where(x => x is LayoutItem).Count();
            this.parameterGroup.Children.RemoveRange(0, parametersCount);

            // An empty list leaves the group with no parameter editors.
            if (parameters.Any())
                this.InsertParameterEditors(parameters);
        }

        private void InsertParameterEditors(System.Collections.Generic.List<DevExpress.Data.IParameter> parameters)
        {
            // Position advances only when an element is inserted, so editors land at indices 0, 1,
            // 2… in list order, before the group's other children.
            int position = 0;
            foreach (DevExpress.Data.IParameter parameter in parameters)
            {
                System.Windows.UIElement element = GetUIElementFromParameter(parameter);
                if (element != null)
                    this.parameterGroup.Children.Insert(position++, element);
            }
        }

        /// <summary>
        /// Types are checked in order: DateTime, numeric, bool, then a plain TextEdit as fallback.
        /// For example, an int parameter gets a numeric-masked TextEdit and a string gets the plain
        /// TextEdit. A Nullable&lt;DateTime&gt; is not equal to typeof(DateTime), so it also falls
        /// through to the fallback.
        /// </summary>
        private System.Windows.UIElement GetUIElementFromParameter(DevExpress.Data.IParameter parameter)
        {
            if (parameter.Type == typeof(System.DateTime))
            {
                return new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new DateEdit
                    {
                        AllowNullInput = true,
                        MaskType = MaskType.DateTime,
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
            }

            if (IsNumericType(parameter.Type))
            {
                return new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new TextEdit
                    {
                        MaskType = MaskType.Numeric,
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
            }

            if (parameter.Type == typeof(bool))
            {
                return new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new CheckEdit
                    {
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
            }

            return new LayoutItem
            {
                Label = parameter.Name,
                AddColonToLabel = true,
                Content = new TextEdit
                {
                    Tag = parameter.Name,
                    EditValue = parameter.Value
                }
            };
        }

        /// <summary>
        /// Type.GetTypeCode reports an enum as its underlying type, so an int-based enum counts as
        /// numeric. Nullable&lt;int&gt; reports TypeCode.Object, so it does not count as numeric.
        /// </summary>
        public static bool IsNumericType(System.Type type)
        {
            System.TypeCode typeCode = System.Type.GetTypeCode(type);

            switch (typeCode)
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;
                default:
                    return false;
            }
        }

        private void ResetParameter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null-conditional yields null when no data source is returned; the group is
                // then left empty after the clear. The fetched list is used only to build editors,
                // and the stored list still receives the values by name.
                System.Collections.Generic.List<DevExpress.Data.IParameter> parameters = DataService.GetDataSource(this.DataSourceId)?.GetParameters();
                int parametersCount = this.parameterGroup.Children.Cast<UIElement>().Where(x => x is LayoutItem).Count();
                this.parameterGroup.Children.RemoveRange(0, parametersCount);

                if (parameters != null && parameters.Any())
                    this.InsertParameterEditors(parameters);
            }
            catch (System.Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
        }

        private void ChangeParameter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Every LayoutItem holding a BaseEdit with a Tag is matched to the first stored
                // parameter with the same name. That parameter receives EditValue exactly as the
                // editor holds it, with no type conversion.
                foreach (object child in this.parameterGroup.Children)
                {
                    if ((child is LayoutItem content) && (content.Content is BaseEdit editor) && editor.Tag != null)
                    {
                        DevExpress.Data.IParameter parameter = this.parameters.FirstOrDefault(x => x.Name == editor.Tag.ToString());
                        parameter.Value = editor.EditValue;
                    }
                }
            }
            catch (System.Exception ex)
            {
                ErrorInfoView.Show(ex);
            }
            // Runs outside the try, so refresh happens even when an exception stopped the loop
            // partway, with only the earlier parameters updated.
            this.refresh?.Invoke();
        }
    }
}
