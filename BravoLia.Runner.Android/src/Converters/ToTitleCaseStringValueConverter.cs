/*
 * A one-way MvvmCross converter that shows a string in title case using the current culture, with
 * null shown as an empty string.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;

namespace BravoLia.Runner.Android.Converters
{
    public class ToTitleCaseStringValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                return CultureInfo.CurrentCulture.TextInfo.ToTitleCase(value);

            return "";
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
