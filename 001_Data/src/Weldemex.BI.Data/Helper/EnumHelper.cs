using System;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Weldemex.BI.Framework.Helpers
{
    public static class EnumHelper<T> where T : struct, Enum
    {
        /// <summary> Nazwa z atrybutu Display wartości, a bez niego nazwa wartości. </summary>
        public static string GetDisplayValue(T value)
        {
            return typeof(T).GetField(value.ToString())?.GetCustomAttribute<DisplayAttribute>()?.GetName() ?? value.ToString();
        }
    }
}
