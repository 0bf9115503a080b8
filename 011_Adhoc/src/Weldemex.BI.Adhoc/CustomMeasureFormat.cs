/*
 * Serializable data holder that groups a field name, a FormatMeasure value, a mask and a null
 * text, with no logic of its own.
 */
using System;

namespace Weldemex.BI.Adhoc
{
    [Serializable]
    public  class CustomMeasureFormat
    {
        public string FieldName { get; set; }
        public Weldemex.BI.Data.Helper.FormatMeasure FormatMeasure { get; set; }
        public string Mask { get; set; }
        public string NullText { get; set; }
    }
}
