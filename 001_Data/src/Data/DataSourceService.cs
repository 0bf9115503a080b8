/*
 * Holds a named value whose Type is set at construction, letting DevExpress data and filter
 * editors use it as a parameter.
 */
using System;
using DevExpress.Data;
using DevExpress.XtraEditors.Filtering;

namespace Weldemex.BI.Data {
    public class DataSourceParameter : IParameter, IFilterParameter {
        public DataSourceParameter(Type type) {
            Type = type;
        }
        /// <summary>
        /// Nothing here checks that Value matches Type, so callers must keep them consistent.
        /// </summary>
        public object Value { get; set; }

        public string Name { get; set; }

        public Type Type { get; set; }
    }
}
