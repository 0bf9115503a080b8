/*
 * Serializable snapshot of a saved pivot report. It holds the fields in each area, filter
 * selections, field formats, calculated measures, custom summaries and parameters, plus saved
 * layouts for the pivot, docking, grids and charts as memory streams. Dispose is the only member
 * that releases those streams.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.Xpf.PivotGrid;
using Weldemex.BI.Adhoc;

namespace Weldemex.BI.Data.Model
{
	[Serializable]
	public class CubeFormat : IDisposable
	{
		public List<string> ColumnFields { get; set; }
		public List<string> RowFields { get; set; }
		public List<ValueField> ValueFields { get; set; }
		public List<string> FilterValuesFields { get; set; }
		public Dictionary<string, List<string>> FilterValues { get; set; }
		public Dictionary<string, List<string>> FilterNullValues { get; set; }
		public Dictionary<string, string> AdvancedFilterValues { get; set; }
		/// <summary>
		/// Only Formats starts as an empty list; every other collection and stream starts null
		/// until it is set.
		/// </summary>
		public List<CustomFieldFormat> Formats { get; set; } = new List<CustomFieldFormat>();
		public MemoryStream PivotLayout { get; set; }
		public MemoryStream PivotExpandLayout { get; set; }
		public MemoryStream DockManagerLayout { get; set; }
		public MemoryStream DetailsGridLayout { get; set; }
		public MemoryStream TableGridLayout { get; set; }
		public List<KeyValuePair<string, MemoryStream>> ChartsLayout { get; set; }
		public List<CalculatedMeasure> CalculatedMeasures { get; set; }
		public Dictionary<string, List<FieldSummaryType>> CustomSummaries { get; set; }
		public List<DsParameter> Parameters { get; set; }
		public string Table { get; set; }
		public int DataFieldAreaIndex { get; set; }
		public string FieldListLayout { get; set; }

		/// <summary>
		/// Only drops references and does not dispose the streams, so callers must call Dispose to
		/// release them.
		/// </summary>
		~CubeFormat()
		{
			ColumnFields = null;
			RowFields = null;
			ValueFields = null;
			FilterValuesFields = null;
			FilterValues = null;
			FilterNullValues = null;
			AdvancedFilterValues = null;
			PivotLayout = null;
			PivotExpandLayout = null;
			DockManagerLayout = null;
			DetailsGridLayout = null;
			TableGridLayout = null;
			ChartsLayout = null;
			CalculatedMeasures = null;
			CustomSummaries = null;
			Formats = null;
			Parameters = null;
		}

		public void Dispose()
		{
			PivotLayout?.Dispose();
			PivotExpandLayout?.Dispose();
			DockManagerLayout?.Dispose();
			DetailsGridLayout?.Dispose();
			TableGridLayout?.Dispose();
			// Each chart entry needs a non-null stream, because its Value is disposed without a
			// null check.
			ChartsLayout?.ForEach(x => x.Value.Dispose());
		}
	}
}
