// Stand-in for Mono.Android's Android.Provider: the settings screens' intent actions; images saved to the media store are kept in Android.Host.Device.
using Android.Content;
using Android.Graphics;

namespace Android.Provider
{
    public static class MediaStore
    {
        public static class Images
        {
            public static class Media
            {
                // Saves the image and answers its content address.
                public static string InsertImage(ContentResolver cr, Bitmap source, string title, string description)
                {
                    lock (Host.Device.Images)
                    {
                        Host.Device.Images.Add(source);
                        return "content://media/external/images/media/" + Host.Device.Images.Count;
                    }
                }
            }
        }
    }

    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
    }
}
