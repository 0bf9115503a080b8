/*
 * Serializable value field whose summary type is kept as an integer.
 */
using System;

namespace Weldemex.BI.Data.Model
{
	[Serializable]
	public class ValueField
	{
		public string FieldName { get; set; }
		public string DisplayName { get; set; }
		public int SummaryType { get; set; }
	}
}
