// Stand-in for MvvmCross.Converters (not served here): the typed value converter that layout bindings name.
// Own code, written from the callers (003's converters, which override both directions).
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public abstract class MvxValueConverter<TFrom, TTo>
    {
        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>A converter that does not convert back leaves this to the base, which refuses.</summary>
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} does not convert back to {typeof(TFrom).Name}");
        }
    }
}
