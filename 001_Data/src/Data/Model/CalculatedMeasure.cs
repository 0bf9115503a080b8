/*
 * Serializable settings object for a calculated measure: its name, type, expression, format string
 * and field name, a pivot grid unbound column type, and flags for visibility and for inclusion in
 * the query.
 */
using System;
using DevExpress.Xpf.PivotGrid;

namespace Weldemex.BI.Data.Model
{
    [Serializable]
    public class CalculatedMeasure
    {
        public string Name { get; set; }

        public string Type { get; set; }

        /// <summary>
        /// Column type taken from the DevExpress pivot grid FieldUnboundColumnType enumeration.
        /// </summary>
        public FieldUnboundColumnType UnboundType { get; set; }

        public string Expression { get; set; }

        public string FormatString { get; set; }

        public string FieldName { get; set; }

        public bool Visible { get; set; }

        public bool InQuery { get; set; }

        public string DateAtribute { get; set; }

        public string Measure { get; set; }

        public bool Narastajaco { get; set; }
    }
}
