/*
 * Shows or hides a UI part by looking up the converter parameter as a key in a
 * TemplateDefinition's CustomisationDisplayOptions. Only a key present with the value false gives
 * "Collapsed". A null value or parameter, a missing key, or any exception, such as a value of
 * another type, gives "Visible".
 */
using LorviNix.Models;
using System;
using System.Windows.Data;

namespace LorviNix.Converters
{
    class CustomInterfaceVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null) { return "Visible"; }

                string paraName = parameter as string;
                
                var templateDef = (TemplateDefinition)value;

                bool foundDef = false;

                // Example: with {"Footer": false}, parameter "Footer" gives Collapsed and "Header"
                // gives Visible.
                if (!templateDef.CustomisationDisplayOptions.TryGetValue(paraName, out foundDef) || foundDef == true )
                {
                    return "Visible";
                }
                else
                {
                    return "Collapsed";

                }
                
            }
            catch (Exception)
            {

                return "Visible";

            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
