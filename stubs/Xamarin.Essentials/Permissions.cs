// Stand-in for Xamarin.Essentials' Permissions on Android, for the storage permission: its status is the device's
// grant (Context.CheckSelfPermission, from Android.Host.Device.GrantedPermissions); a request asks the user as
// Activity.RequestPermissions does (recorded in Android.Host.Device.RequestedPermissions) and answers what the
// device has granted then.
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Denied = 1,
        Granted = 3,
    }

    public static class Permissions
    {
        public abstract class BasePermission
        {
            internal abstract string AndroidPermission { get; }
        }

        public class StorageWrite : BasePermission
        {
            internal override string AndroidPermission => Android.Manifest.Permission.WriteExternalStorage;
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            Task.FromResult(Application.Context.CheckSelfPermission(new TPermission().AndroidPermission) == Permission.Granted
                ? PermissionStatus.Granted : PermissionStatus.Denied);

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            lock (Android.Host.Device.RequestedPermissions)
                Android.Host.Device.RequestedPermissions.Add(new TPermission().AndroidPermission);
            return CheckStatusAsync<TPermission>();
        }
    }
}
