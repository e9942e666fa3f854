/*
 * Reflection helpers for any object: one checks for a public property by name, the other assigns
 * it. A value whose type matches the property exactly is set directly, otherwise the property
 * type's TypeDescriptor converter is tried under invariant culture. A missing property, no usable
 * converter or a throwing conversion all give false.
 */
using System;
using System.Globalization;

namespace Zalvatia.Core.Common
{
    public static class Extensions
    {
        public static bool HasProperty(this object obj, string name)
        {
            Type objType = obj.GetType();

            // GetProperty with only a name is case-sensitive, so "tempo" would not find a property
            // named Tempo.
            var prop = objType.GetProperty(name);

            return (prop != null);
        }

        //  Attempts to convert the value object to the target type of the object property.  
        //  Returns true on success, false on failure.
        public static bool SetPropertyValue(this object obj, string name, object value)
        {
            Type objType = obj.GetType();

            var prop = objType.GetProperty(name);

            if (prop != null)
            {
                // The value must not be null, because its runtime type is read here.
                Type valueType = value.GetType();
                Type propType = prop.PropertyType;

                // Only an exact type match is set directly, so a boxed int for a double property
                // goes through the converter.
                if (valueType == propType)
                {
                    prop.SetValue(obj, value, null);
                    return true;
                }
                else
                {
                    var converter = System.ComponentModel.TypeDescriptor.GetConverter(prop.PropertyType);
                    if (converter.CanConvertFrom(value.GetType()) == true)
                    {
                        object valueObj;
                        try
                        {
                            // Invariant culture makes a string such as "0.5" parse the same under
                            // any locale, and a conversion exception becomes false.
                            valueObj = converter.ConvertFrom(null, CultureInfo.InvariantCulture, value);
                        }
                        catch (Exception)
                        {
                            return false;
                        }
                        prop.SetValue(obj, valueObj, null);
                        return true;
                    }
                }
            }

            // Reached when the property is missing or no converter accepts the value's type.
            return false;
        }
    }
}
