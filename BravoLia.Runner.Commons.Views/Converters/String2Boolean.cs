using System;
using System.Globalization;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views.Converters
{
    /// <summary>
    /// True when the text has something to show, so an element is visible only with a text.
    /// </summary>
    public class String2Boolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !string.IsNullOrEmpty((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
