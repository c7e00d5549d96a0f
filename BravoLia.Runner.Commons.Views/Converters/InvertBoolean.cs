using System;
using System.Globalization;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views.Converters
{
    /// <summary>
    /// Shows an element when a flag is false, e.g. the premium offer while IsPremium is false.
    /// </summary>
    public class InvertBoolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
