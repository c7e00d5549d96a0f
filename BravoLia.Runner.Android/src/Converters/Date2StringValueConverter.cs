/*
 * A one-way MvvmCross converter that binds a DateTime to its short date text, dropping the time of
 * day.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
using MvvmCross.Localization;

namespace BravoLia.Runner.Android.Converters
{
    public class Date2StringValueConverter : MvxValueConverter<DateTime, string>
    {
        protected override string Convert(DateTime value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToShortDateString formats with the current thread culture, so the culture argument
            // passed to Convert has no effect on the result.
            return value.ToShortDateString();
        }

        protected override DateTime ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
