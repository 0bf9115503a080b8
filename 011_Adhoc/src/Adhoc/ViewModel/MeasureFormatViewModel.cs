/*
 * Backs a dialog for editing the display formats of pivot grid measures. The constructor builds
 * one CustomFieldFormat for each pivot field in the "Miary" display folder. It then copies over
 * any saved formats that match by field name and summary display type, and wraps each result in an
 * editable FieldFormat. Each FieldFormat recomputes its mask, flags and sample value whenever one
 * of its properties changes. Save hands the edited list back through the close callback, and
 * Cancel reports false with no list.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Data;
using Weldemex.BI.Data.Helper;
using Weldemex.BI.Data.Model;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Weldemex.BI.Adhoc.ViewModel
{
	
    class MeasureFormatViewModel : ViewModelBase
    {
        /// <summary>
        /// Called by Save or Cancel with the dialog result and, on save, the formats; when it is
        /// null both commands do nothing.
        /// </summary>
        Action<bool, List<CustomFieldFormat>> close;
        public List<FieldFormat> MeasuresFormat { get; set; }
        public FieldFormat SelectedItemMeasure
        {
            get { return GetProperty(() => SelectedItemMeasure); }
            set { SetProperty(() => SelectedItemMeasure, value); }
        }

        public List<FormatType> Formats { get; set; }
        public List<Symbol> Symbols { get; set; }
        public MeasureFormatViewModel(PivotGridControl pivotGrid, ICollection<CustomFieldFormat> formatFields, PivotGridField selectedField, Action<bool, List<CustomFieldFormat>> close)
        {
            Formats = Enum.GetValues(typeof(FormatType)).Cast<FormatType>().ToList();
            this.close = close;
            Symbols = Symbol.Alias;
            // Only fields whose DisplayFolder is exactly "Miary" get an entry, so other fields are
            // never listed or returned by Save.
            var list_fields = pivotGrid.Fields.Where(x => x.DisplayFolder == "Miary").ToList();
            List<CustomFieldFormat> tmp = new List<CustomFieldFormat>();
            foreach (var f in list_fields)
            {
                tmp.Add(new CustomFieldFormat(f));
            }
            // Saved formats with no matching field and display type are skipped; if two saved
            // entries match the same field, the later one overwrites the earlier.
            foreach (var cmf in formatFields)
            {
                var r = tmp.FirstOrDefault(x => x.FieldName == cmf.FieldName && x.SummaryDisplayType == cmf.SummaryDisplayType);
                if (r == null) continue;
                r.FormatMeasure = cmf.FormatMeasure;
                r.Mask = cmf.Mask;
                r.NullText = cmf.NullText;
                r.Alias = cmf.Alias;
                r.Decimals = cmf.Decimals;
                r.Format = cmf.Format;
                r.Symbol = cmf.Symbol;
                r.UseThousandthSeparator = cmf.UseThousandthSeparator;
            }
            MeasuresFormat = tmp.Select(x => new FieldFormat(x)).ToList();
            // The preselection matches on FieldName only, so when one field appears with several
            // summary display types the first entry is chosen; with no measures the selection
            // stays null.
            if (selectedField != null)
                SelectedItemMeasure = MeasuresFormat.FirstOrDefault(x => x.FieldName == selectedField.FieldName);
            else
                SelectedItemMeasure = MeasuresFormat.FirstOrDefault();
        }

        [Command]
        public void Save()
        {
            // New CustomFieldFormat objects are built from the edited wrappers, so the caller gets
            // a new list, not the formatFields collection it passed in.
            close?.Invoke(true, MeasuresFormat.Select(x => new CustomFieldFormat(x)).ToList());
        }

        [Command]
        public void Cancel()
        {
            close?.Invoke(false, null);
        }


        /// <summary>
        /// Editable, bindable copy of one measure format whose derived properties are kept in step
        /// by its own PropertyChanged handler.
        /// </summary>
        internal class FieldFormat : BindableBase
        {
            /// <summary>
            /// Sample amount for the preview; with ShowInThousands it becomes 1000.50 / 1000 =
            /// 1.0005.
            /// </summary>
            readonly double example = 1000.50;
            public FieldFormat(CustomFieldFormat x)
            {
                Format = x.Format;
                // Picks the alias with the same Value as the saved symbol, falls back to the first
                // alias, and is null only when the alias list is empty.
                Symbol = Symbol.Alias.FirstOrDefault(a => a.Value == x.Symbol?.Value) ?? Symbol.Alias.FirstOrDefault();
                ShowInThousands = x.FormatMeasure == FormatMeasure.Thousands;
                UseThousandthSeparator = x.UseThousandthSeparator;
                FieldName = x.FieldName;
                NullText = x.NullText;
                Alias = x.Alias;
                SummaryDisplayType = x.SummaryDisplayType;
                Decimals = x.Decimals;
                // The saved mask is kept as it is and is only rebuilt by SetMask after a later
                // property change.
                Mask = x.Mask;
                CanChangeSymbol = Format == FormatType.Currency;
                IsNumberType = Format != FormatType.Default;
                // Subscribed after the initial assignments, so loading the saved values does not
                // rebuild the mask.
                PropertyChanged += FieldFormat_PropertyChanged;
                SetExampeValue();
            }

            private void SetExampeValue()
            {
                ExampleValue = (ShowInThousands ? example / 1000 : example);
            }

            /// <summary>
            /// Runs on every property change, including the ones it makes itself; the nested passes
            /// set the same values again, and SetProperty raises nothing for an unchanged value, so
            /// the re-entry stops.
            /// </summary>
            private void FieldFormat_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                CanChangeSymbol = Format == FormatType.Currency ? true : false;
                IsNumberType = Format != FormatType.Default;
                SetMask();
                SetExampeValue();
            }

            private void SetMask()
            {
                string result;
                // Default ignores decimals and separator and uses the standard "n2" string; the
                // other types build a custom pattern and may add a suffix.
                switch (Format)
                {
                    case FormatType.Default:
                        result = $"n2";
                        break;
                    case FormatType.Number:
                        result = SetEllatroNumber();
                        break;
                    case FormatType.Currency:
                        result = SetEllatroNumber();

                        // Currency with no symbol selected keeps the bare number pattern;
                        // otherwise, for example, "#,##0.00" becomes "#,##0.00 " followed by the
                        // symbol's Value.
                        if (Symbol != null)
                            result = $"{result} {Symbol.Value}";
                        break;
                    case FormatType.Percentage:
                        result = SetEllatroNumber();
                        // Example: no separator and Decimals 2 give "###0.00 %".
                        result += $" %";
                        break;
                    default:
                        throw new NotImplementedException();

                }
                Mask = result;
            }

            private string SetEllatroNumber()
            {
                string result;
                // Example: separator on and Decimals 2 give "#,##0" plus ".".PadRight(3, '0') =
                // ".00", so "#,##0.00"; Decimals of 0 or below add no decimal part.
                if (UseThousandthSeparator) result = "#,##0"; else result = "###0";
                if (Decimals > 0)
                    result += ".".PadRight(Decimals + 1, '0');
                return result;
            }

            public int Decimals
            {
                get { return GetProperty(() => Decimals); }
                set { SetProperty(() => Decimals, value); }
            }

            public FormatType Format
            {
                get { return GetProperty(() => Format); }
                set { SetProperty(() => Format, value); }
            }

            public Symbol Symbol
            {
                get { return GetProperty(() => Symbol); }
                set { SetProperty(() => Symbol, value); }
            }

            public bool CanChangeSymbol
            {
                get { return GetProperty(() => CanChangeSymbol); }
                set { SetProperty(() => CanChangeSymbol, value); }
            }

            public bool ShowInThousands
            {
                get { return GetProperty(() => ShowInThousands); }
                set { SetProperty(() => ShowInThousands, value); }
            }

            public bool UseThousandthSeparator
            {
                get { return GetProperty(() => UseThousandthSeparator); }
                set { SetProperty(() => UseThousandthSeparator, value); }
            }

            public string FieldName
            {
                get { return GetProperty(() => FieldName); }
                set { SetProperty(() => FieldName, value); }
            }
            /// <summary>
            /// Set only in the constructor and raises no change notification; together with
            /// FieldName it identifies the format when saved formats are matched.
            /// </summary>
            public string SummaryDisplayType { get; private set; }



            public string Mask
            {
                get { return GetProperty(() => Mask); }
                set { SetProperty(() => Mask, value); }
            }

            public string NullText
            {
                get { return GetProperty(() => NullText); }
                set { SetProperty(() => NullText, value); }
            }

            public string Alias
            {
                get { return GetProperty(() => Alias); }
                set { SetProperty(() => Alias, value); }
            }


            /// <summary>
            /// True for every format except Default.
            /// </summary>
            public bool IsNumberType
            {
                get { return GetProperty(() => IsNumberType); }
                set { SetProperty(() => IsNumberType, value); }
            }



            public double ExampleValue
            {
                get { return GetProperty(() => ExampleValue); }
                set { SetProperty(() => ExampleValue, value); }
            }
        }
    }
}
