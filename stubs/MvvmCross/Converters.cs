// Stand-in for MvvmCross.Converters (not served here): the value converter that layout bindings name, untyped as a
// binding calls it and typed as the app writes it. Own code, written from the callers (003's converters, which
// override both directions, and the Android stand-in's layout binding).
using System;
using System.Globalization;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        protected abstract TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture);

        /// <summary>A converter that does not convert back leaves this to the base, which refuses.</summary>
        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException($"{GetType().Name} does not convert back to {typeof(TFrom).Name}");
        }

        /// <summary>No value (null) for a value type converts to none, as MvvmCross's unset value, which a view shows empty.</summary>
        object IMvxValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null && typeof(TFrom).IsValueType)
            {
                return null;
            }
            return Convert((TFrom)value, targetType, parameter, culture);
        }

        object IMvxValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ConvertBack((TTo)value, targetType, parameter, culture);
        }
    }
}
