/*
 * Value converter that turns a null binding source into false and passes any other value through
 * unchanged; converting back always yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace RalnoRio.Win
{
    public class DataConverterBool : IValueConverter
    {
        object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }
            return value;
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
