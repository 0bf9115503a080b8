// Stand-in for DevExpress Data, DataAccess, PivotGrid core and Reporting parameters v20.2 (not served here): the non-WPF types the ad-hoc analyses (011) use.
using System;
using System.Collections.Generic;

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Integer, Decimal, DateTime, String, Boolean, Object }
}

namespace DevExpress.Data.Filtering.Helpers
{
    public enum ClauseType { Equals, Like, Contains, EndsWith }
}

namespace DevExpress.Data.Extensions
{
    public static class EnumerableExtensions
    {
        public static int FindIndex<T>(this IEnumerable<T> source, Func<T, bool> match)
        {
            int index = 0;
            foreach (var item in source)
            {
                if (match(item))
                    return index;
                index++;
            }
            return -1;
        }
    }
}

namespace DevExpress.XtraPivotGrid
{
    public class PivotGroupFilterValues { }
    public class PivotGroupFilterValuesCollection : List<object> { public PivotGroupFilterValuesCollection(PivotGroupFilterValues values) { } }
}

namespace DevExpress.XtraPrinting.Preview { internal static class NamespaceAnchor { } }

namespace DevExpress.XtraReports.Parameters
{
    using DevExpress.DataAccess;

    public class Parameter
    {
        public string Name { get; set; }
        public bool MultiValue { get; set; }
        public object Value { get; set; }
    }

    // Expression parameters are shown and typed as their expression text.
    public static class ParameterHelper
    {
        public static string ConvertValueToString(object value) => value is Expression expression ? expression.ExpressionString : value?.ToString();
        /// <summary>
        /// For every type but Expression, this stub returns the text itself, or the default when
        /// the text is null, whereas the DevExpress helper converts the text to the given type.
        /// </summary>
        public static object ConvertFrom(string value, Type type, object defaultValue) => type == typeof(Expression) ? new Expression { ExpressionString = value } : value ?? defaultValue;
    }
}

namespace DevExpress.DataAccess.Json
{
    public abstract class JsonParameterBase : DevExpress.Data.IParameter
    {
        protected JsonParameterBase(string name, Type type, object value) { Name = name; Type = type; Value = value; }
        public string Name { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
    }

    public class QueryParameter : JsonParameterBase { public QueryParameter(string name, Type type, object value) : base(name, type, value) { } }
    public class HeaderParameter : JsonParameterBase { public HeaderParameter(string name, Type type, object value) : base(name, type, value) { } }
    public class PathParameter : JsonParameterBase { public PathParameter(string name, Type type, object value) : base(name, type, value) { } }
}
