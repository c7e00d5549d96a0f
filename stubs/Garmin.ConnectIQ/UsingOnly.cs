// Stand-in for the Garmin Connect IQ binding's namespace Com.Garmin.Android.Apis.Connectiq, named only in a using line.
namespace Com.Garmin.Android.Apis.Connectiq
{
    internal static class UsingOnly
    {
    }
}
