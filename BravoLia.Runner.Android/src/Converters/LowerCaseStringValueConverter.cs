/*
 * A one-way MvvmCross converter that shows a string in lower case and turns a null source into an
 * empty string.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
using MvvmCross.Localization;

namespace BravoLia.Runner.Android.Converters
{
    public class LowerCaseStringValueConverter : MvxValueConverter<string, string>
    {
        protected override string Convert(string value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToLower applies the current culture's casing rules; a null value skips the call and
            // yields "" so the bound view never receives null.
            if (value != null)
                return value.ToLower();

            return "";
        }

        protected override string ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
