// Stand-in for Syncfusion.Licensing.SyncfusionLicenseProvider: registering a key checks nothing and grants nothing.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey) { }
    }
}
