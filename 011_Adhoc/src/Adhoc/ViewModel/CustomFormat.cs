/*
 * Keeps per-field pivot display settings (caption alias, mask, null text, decimals, currency
 * symbol, thousands mode) in a serializable form. It is built from a live PivotGridField, from
 * another instance or from a view-model FieldFormat, and it produces the field caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Adhoc.ViewModel;
using Weldemex.BI.Data.Helper;

namespace Weldemex.BI.Adhoc
{
	[Serializable]
	public class CustomFieldFormat
	{
		public CustomFieldFormat()
		{
		}

		public CustomFieldFormat(PivotGridField pgf)
		{
			FieldName = pgf.FieldName;
			Alias = pgf.Caption;
			FormatMeasure = FormatMeasure.ShowZeros;
			SummaryDisplayType = pgf.SummaryDisplayType.ToString();
			// Only fields in the "Miary" display folder get the n2 mask and empty null text; for
			// others Mask and NullText stay null.
			if (pgf.DisplayFolder == "Miary")
			{
				Mask = "n2";
				NullText = "";
			}

			Decimals = 2;
			// Assigns the shared first entry of Symbol.Alias ("zł") itself, not a copy.
			Symbol = Symbol.Alias.FirstOrDefault();
		}

		public CustomFieldFormat(CustomFieldFormat x)
		{
			Alias = x.Alias;
			FormatMeasure = x.FormatMeasure;
			Mask = x.Mask;
			NullText = x.NullText;
			FieldName = x.FieldName;
			SummaryDisplayType = x.SummaryDisplayType;
			Format = x.Format;
			Symbol = x.Symbol;
			UseThousandthSeparator = x.UseThousandthSeparator;
			Decimals = x.Decimals;
		}

		internal CustomFieldFormat(MeasureFormatViewModel.FieldFormat x)
		{
			Alias = x.Alias;
			// True maps to ShowInThousands and false to ShowZeros.
			FormatMeasure = x.ShowInThousands ? FormatMeasure.ShowInThousands : FormatMeasure.ShowZeros;
			Mask = x.Mask;
			NullText = x.NullText;
			FieldName = x.FieldName;
			SummaryDisplayType = x.SummaryDisplayType;
			Format = x.Format;
			Symbol = x.Symbol;
			UseThousandthSeparator = x.UseThousandthSeparator;
			Decimals = x.Decimals;
		}

		public string FieldName { get; set; }
		public FormatMeasure FormatMeasure { get; set; }
		public string Mask { get; set; }
		public string NullText { get; set; }
		public string Alias { get; set; }
		public string SummaryDisplayType { get; set; }
		public bool UseThousandthSeparator { get; set; }
		public int Decimals { get; set; }
		public FormatType Format { get; set; }
		public Symbol Symbol { get; set; }

		/// <summary>
		/// Fills an empty Alias from FieldName as a side effect, then appends " tys." for any mode
		/// but ShowZeros, e.g. "Sales" becomes "Sales tys.".
		/// </summary>
		internal string GetFieldCaption()
		{
			if (string.IsNullOrEmpty(Alias)) Alias = FieldName;
			if (FormatMeasure == FormatMeasure.ShowZeros)
			{
				return Alias;
			}

			return Alias + " tys.";
		}
	}

	[Serializable]
	public class Symbol
	{
		public string Value { get; set; }
		public string DisplayName { get; set; }

		/// <summary>
		/// Five fixed currency choices whose Value equals DisplayName.
		/// </summary>
		public static readonly List<Symbol> Alias = new List<Symbol>
		{
			new Symbol() {Value = "zł", DisplayName = "zł"},
			new Symbol() {Value = "$", DisplayName = "$"},
			new Symbol() {Value = "€", DisplayName = "€"},
			new Symbol() {Value = "£", DisplayName = "£"},
			new Symbol() {Value = "CHF", DisplayName = "CHF"}
		};
	}
}
