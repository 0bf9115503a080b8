using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;

namespace Weldemex.BI.Data.Model
{
    /// <summary>
    /// Binder for the binary data kept in the shared database (printing settings, spreadsheet parameters):
    /// lets through only the types of this model, enums, plain values and generic collections of them.
    /// </summary>
    internal sealed class ModelSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
                throw new SerializationException("Unexpected type: " + typeName);
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            if (type.Assembly == typeof(ModelSerializationBinder).Assembly || type.IsEnum || type == typeof(MemoryStream))
                return true;
            if (type.Assembly != typeof(object).Assembly)
                return false;
            if (type.IsArray)
                return IsAllowed(type.GetElementType());
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(DateTimeOffset))
                return true;
            if (type.IsGenericType && (type.Namespace == "System.Collections.Generic" || type.GetGenericTypeDefinition() == typeof(Nullable<>)))
                return type.GetGenericArguments().All(IsAllowed);
            return false;
        }
    }
}
