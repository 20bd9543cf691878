/*
 * Binds an enum value to a boolean, typically one radio button per enum member, by comparing the
 * value with the binding parameter; converting back turns a checked state into that member.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace LorraRex
{
    public class EnumMatchToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            // Both sides are compared as strings, ignoring case, so value Mode.Fast with parameter
            // "fast" yields true.
            return checkValue.Equals(targetValue, StringComparison.InvariantCultureIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return null;
            }

            bool useValue = (bool)value;
            string targetValue = parameter.ToString();
            if (useValue)
            {
                // Enum.Parse here is case-sensitive, so the parameter must spell a member name
                // exactly; an unchecked state returns null.
                return Enum.Parse(targetType, targetValue);
            }

            return null;
        }
    }
}
