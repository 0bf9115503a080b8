using System;
using System.Linq;

namespace Weldemex.BI.Spreadsheet.Converter
{
    public static class EnumEx
    {
        /// <summary>
        /// Converts value from enum's description or the name of enum
        /// to the corresponding enum
        /// </summary>
        /// <param name="description">Description in enum's DescriptionAttribute</param>
        /// <param name="targetType">Enum type (e.g. SortDirections) that contains
        /// the description</param>
        /// <returns>enum</returns>
        public static object GetValueFromDescription(string description, Type targetType)
        {
            // Matching is case-insensitive because both sides are upper-cased before comparing.
            description = description.ToUpper();
            if (!targetType.IsEnum) throw new InvalidOperationException();

            foreach (System.Reflection.FieldInfo field in targetType.GetFields())
            {
                //I very mush doubt that this will be used for performance critical purposes
                //so I use attribute matching rather than using the constructor.
                System.ComponentModel.DescriptionAttribute attribute
                    = System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute))
                    as System.ComponentModel.DescriptionAttribute;
                // A field with a DescriptionAttribute matches only by its description, never by
                // its name.
                if (attribute != null)
                {
                    if (attribute.Description.ToUpper() == description) return field.GetValue(null);
                }
                else
                {//If no description, check the name of enum
                    if (field.Name.ToUpper() == description) return field.GetValue(null);
                }
            }
            // Reached when no field matches; a non-enum type has already thrown
            // InvalidOperationException.
            throw new System.ArgumentException("Not found.", "description");
        }
        
        /// <summary>
        /// Reverse of GetValueFromDescription: finds the field whose name matches value
        /// case-insensitively and returns its description text.
        /// </summary>
        public static object GetDescriptiontValue(object value, Type targetType)
        {
            string description = value.ToString().ToUpper();
            if (!targetType.IsEnum) throw new InvalidOperationException();

            foreach (System.Reflection.FieldInfo field in targetType.GetFields())
            {
                //I very mush doubt that this will be used for performance critical purposes
                //so I use attribute matching rather than using the constructor.
                if (field.Name.ToUpper() == description)
                {
                    System.ComponentModel.DescriptionAttribute attribute
                    = System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute))
                    as System.ComponentModel.DescriptionAttribute;
                    // A matching field without a DescriptionAttribute is passed over, so the call
                    // ends in ArgumentException.
                    if (attribute != null)
                    {
                        return attribute.Description;
                    }
                }
            }
            throw new System.ArgumentException("Not found."
                , "description");
        }
    }
}
