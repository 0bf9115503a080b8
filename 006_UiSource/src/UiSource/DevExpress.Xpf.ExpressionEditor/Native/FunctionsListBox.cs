/*
 * A list box that filters its own entries from the value of the TextSearch.Text attached property,
 * watched through a property descriptor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.ExpressionEditor.Native {
	public class FunctionsListBox : ListBoxEdit {
		public FunctionsListBox() {
			var property = DependencyPropertyDescriptor.FromProperty(TextSearch.TextProperty, typeof(TextSearch));
			property.AddValueChanged(this, OnTextSearchTextChanged);
		}

		void OnTextSearchTextChanged(object sender, EventArgs e) {
			string text = TextSearch.GetText(this);
			string textPath = TextSearch.GetTextPath(this);
			// Both the text and TextPath must be non-empty. With TextPath Name and text Su the
			// filter becomes Contains([Name], ?) with Su as its parameter, so the text itself
			// never enters the criteria string. Otherwise the filter is cleared.
			if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(textPath))
				FilterCriteria = CriteriaOperator.Parse(string.Format("Contains([{0}], ?)", textPath), text);
			else
				FilterCriteria = null;
		}
	}
}
