/*
 * A one-way MvvmCross converter that shows a DateTimeOffset as short date text, without time or
 * offset.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
using MvvmCross.Localization;

namespace BravoLia.Runner.Android.Converters
{
    public class DateTimeOffset2StringValueConverter : MvxValueConverter<DateTimeOffset, string>
    {
        protected override string Convert(DateTimeOffset value, Type targetType, object parameter, CultureInfo culture)
        {
            // The standard "d" pattern follows the current thread culture rather than the culture
            // argument, so the same value can read differently on devices set to different
            // locales.
            return value.ToString("d"); // formatto solo la data, non l'ora!
        }

        protected override DateTimeOffset ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
