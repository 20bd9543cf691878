/*
 * WPF multi-binding converter that folds two bound values into one bool, true when either is a
 * boolean true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace LorraRex
{
    public class CollectionToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least two values; a value that is not a bool, such as an unset binding,
            // counts as false.
            var b1 = values[0] is bool && (bool)values[0];
            var b2 = values[1] is bool && (bool)values[1];
            return b1 || b2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null; // I don't think it's necessary to go Back
        }
    }
}
