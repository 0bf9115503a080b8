/*
 * Builds a window of editors for a spreadsheet data source's parameters and writes the edited
 * values back. Each parameter becomes a labelled LayoutItem whose editor kind follows the
 * parameter's type, and whose Tag holds the parameter name. That Tag is the only link used to
 * match an editor to its parameter when values are applied. Editors are always inserted at the
 * front of parameterGroup, so the reset handler can remove them by count before rebuilding them
 * from the stored data source definition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data;
using DevExpress.Spreadsheet;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.LayoutControl;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Model;
using Weldemex.BI.Data.Service;
using Weldemex.BI.Framework;
using Weldemex.BI.Spreadsheet.ViewModel;
using XLObjectType = Weldemex.BI.Data.Model.XLObjectType;

namespace Weldemex.BI.Spreadsheet.View
{
    public partial class ParameterView
    {
        #region PrivateFields
        /// <summary>
        /// Data source whose Parameters list is shown here and updated in place by the apply
        /// handler.
        /// </summary>
        private SpreadheetDataSource spreadsheetDataSource;
        private readonly MainViewModel m;
        #endregion
        public ParameterView(SpreadheetDataSource spreadsheetDataSource, MainViewModel m)
        {
            InitializeComponent();
            this.spreadsheetDataSource = spreadsheetDataSource;
            this.m = m;

            Title = "Parametry - " + spreadsheetDataSource.DataSource.Name;
            RefreshParameterList(spreadsheetDataSource);

            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = OwnerWindow.Current;
        }
        public void RefreshParameterList(SpreadheetDataSource spreadsheet)
        {
            var parameters = spreadsheet.Parameters;

            if (parameters.Any())
                InsertParameterEditors(parameters);

        }

        private void InsertParameterEditors(List<IParameter> parameters)
        {
            // Inserting at a running index from 0 keeps the parameter order and puts every editor
            // ahead of children already in the group. For example, three parameters land at
            // positions 0, 1 and 2.
            var index = 0;

            foreach (IParameter parameter in parameters)
            {
                var item = GetUIElementFromParameter(parameter);
                if (item != null) parameterGroup.Children.Insert(index++, item);
            }
        }

        /// <summary>
        /// Picks the editor by type checks in the order DateTime, numeric, bool, with a plain text
        /// editor as the fallback. EditValue starts at the parameter's current Value.
        /// </summary>
        private UIElement GetUIElementFromParameter(IParameter parameter)
        {
            if (parameter.Type == typeof(DateTime))
            {
                var item = new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new DevExpress.Xpf.Editors.DateEdit
                    {
                        AllowNullInput = true,
                        MaskType = DevExpress.Xpf.Editors.MaskType.DateTime,
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
                return item;
            }
            
            if (IsNumericType(parameter.Type))
            {
                var item = new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new DevExpress.Xpf.Editors.TextEdit
                    {
                        MaskType = DevExpress.Xpf.Editors.MaskType.Numeric,
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
                return item;
            }
            
            if (parameter.Type == typeof(bool))
            {
                var item = new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new DevExpress.Xpf.Editors.CheckEdit
                    {
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
                return item;
            }
            else
            {
                var item = new LayoutItem
                {
                    Label = parameter.Name,
                    AddColonToLabel = true,
                    Content = new DevExpress.Xpf.Editors.TextEdit
                    {
                        Tag = parameter.Name,
                        EditValue = parameter.Value
                    }
                };
                return item;
            }
        }

        /// <summary>
        /// Type.GetTypeCode reports Object for nullable types, so int maps to Int32 and returns
        /// true, while int? returns false and gets the plain text editor. Char and bool are not
        /// numeric here.
        /// </summary>
        public static bool IsNumericType(Type type)
        {
            switch (Type.GetTypeCode(type))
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


        #region actions

        private void ResetParameter_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parameters are reloaded from the stored data source definition rather than taken
                // from spreadsheetDataSource, so the editors show stored values. Nothing is
                // written back until the apply handler runs.
                var parameters = DataService.GetDataSource(spreadsheetDataSource.DataSourceId)?.GetParameters();

                var count = parameterGroup.Children.Cast<UIElement>().Where(x => x is LayoutItem).Count();

                // Removing the first count children relies on all LayoutItems sitting at the front
                // of the group, which InsertParameterEditors ensures by inserting from index 0.
                parameterGroup.Children.RemoveRange(0, count);

                if (parameters.Any()) InsertParameterEditors(parameters);
            }
            catch (Exception exception)
            {
                UserControls.ErrorInfoView.Show(exception);
            }
        }

        private void ChangeParameter_Click(object sender, RoutedEventArgs e)
        {
            foreach (var child in parameterGroup.Children)
            {
                // Only editors that carry a Tag are applied. The Tag string is matched to a
                // parameter by exact name, and when names repeat, the first match receives the
                // value.
                if(child is LayoutItem {Content: DevExpress.Xpf.Editors.BaseEdit editor} && editor.Tag != null) 
                {
                    IParameter parameter = spreadsheetDataSource.Parameters.FirstOrDefault(x => x.Name == editor.Tag.ToString());
                    parameter.Value = editor.EditValue;
                }
            }

            // Values are first assigned to the parameter objects, and then the data source is
            // passed to m.Refresh once for the whole batch.
            m.Refresh(spreadsheetDataSource);
        }
        #endregion
    }
}
