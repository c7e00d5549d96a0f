// Stand-in for Mono.Android's Java.Util, Java.IO (named only in using directives), Android.Net and Android.Preferences (using only).
using System.Globalization;

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }

        Locale(string language, string country) { Language = language.ToLowerInvariant(); Country = country.ToUpperInvariant(); }

        // The device's locale: this machine's culture unless the host sets another.
        public static Locale Default { get; set; } = From(CultureInfo.CurrentCulture);

        public string Language { get; }
        public string Country { get; }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;

        static Locale From(CultureInfo culture)
        {
            string[] parts = culture.Name.Split('-');
            return parts[0].Length == 0 ? new Locale("en", "US") : new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
        }
    }
}

namespace Java.IO
{
    public interface ISerializable : Android.Runtime.IJavaObject
    {
    }
}

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable
    {
        /// <summary>
        /// Keeps only the text; Android's Uri also parses it into scheme, host and path.
        /// </summary>
        public static Uri Parse(string uriString) => new StringUri(uriString);

        sealed class StringUri : Uri
        {
            readonly string text;
            public StringUri(string text) { this.text = text; }
            public override string ToString() => text;
        }
    }
}

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
    }
}
