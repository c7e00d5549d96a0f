using System;
using System.Globalization;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views.Converters
{
    /// <summary>
    /// True when the text is null or empty: the opposite of String2Boolean, for the element shown instead.
    /// </summary>
    public class InvertedString2Boolean : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
