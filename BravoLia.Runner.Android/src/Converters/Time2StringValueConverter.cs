/*
 * A one-way MvvmCross converter that binds a TimeSpan as hours and minutes text.
 */
using System;
using System.Globalization;

using MvvmCross.Converters;
using MvvmCross.Localization;

namespace BravoLia.Runner.Android.Converters
{
    /// <summary>
    /// Convert TimeSpan to an hh:mm string
    /// </summary>
    public class Time2StringValueConverter : MvxValueConverter<TimeSpan, string>
    {
        protected override string Convert(TimeSpan value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each part is formatted on its own, which keeps the colon out of the TimeSpan format
            // string where it would need escaping; "hh" shows only the hours part, so 26 hours 5
            // minutes gives "02:05".
            return value.ToString("hh") + ":" + value.ToString("mm");
        }

        protected override TimeSpan ConvertBack(string value, Type targetType, object parameter, CultureInfo culture)
        {
            return base.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
