// Stand-in for Xam.Plugin.Media (Plugin.Media, .Abstractions, .Utils) and Plugin.Permissions: this device has a camera,
// whose photo is fed by a host or test (Android.Host.Device.CameraPhoto); its photo library is fed by a host or test
// (CrossMedia.Current.Library), and a pick answers the newest photo.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public enum MediaPickerModalPresentationStyle
    {
        FullScreen,
    }

    public class PickMediaOptions
    {
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public class MediaFile
    {
        private readonly byte[] _photo;

        internal MediaFile(byte[] photo) { _photo = photo; }

        public Stream GetStream() => new MemoryStream(_photo, false);
    }
}

namespace Plugin.Media.Utils
{
    // 003 imports this namespace and uses nothing from it.
    internal static class Namespace { }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        /// <summary>The host's hook: the photos in the device's library, newest last.</summary>
        public List<byte[]> Library { get; } = new List<byte[]>();

        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => Library.Count > 0;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>The newest photo of the library, or null (as a cancelled pick) when it has none.</summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) =>
            Task.FromResult(Library.Count > 0 ? new MediaFile(Library[Library.Count - 1]) : null);
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
    }
}
