/*
 * Serializable copy of a query parameter that stores its type as a name string, so the parameter
 * can be persisted. GetQueryParameter rebuilds a QueryParameter from the stored name, value and
 * type.
 */
using DevExpress.Data;
using DevExpress.DataAccess.Sql;
using DevExpress.Xpf.PivotGrid;
using System;

namespace Weldemex.BI.Data.Model {
    [Serializable]
    public class DsParameter {
        
        public DsParameter() { }
        public DsParameter(IParameter parameter) {
            Type = parameter.Type;
            Value = parameter.Value; 
            Name = parameter.Name;
        }
        public object Value { get; set; }

        public string Name { get; set; }

        public string TypeString { get; set; }

        public Type Type
        {
            // Resolved from TypeString on every read; null when no type was set.
            get { return TypeString != null ? Type.GetType(TypeString) : null; }
            set
            {
                // Stores value.ToString(); for example, typeof(int) is stored as System.Int32.
                TypeString = value != null ? value.ToString() : null;
            }
        }

        public IParameter GetQueryParameter() {
            var param = new QueryParameter {
                Name = Name,
                Value = Value,
                Type = Type
            };

            return param;
        }
    }
}
