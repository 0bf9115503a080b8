using System;

namespace Weldemex.BI.Data.Helper
{
    public static class StringExtensions
    {
        /// <summary> Zamienia nazwę (zapisaną w bazie) na wartość wyliczenia. </summary>
        public static T ParseEnum<T>(this string value) where T : struct
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
