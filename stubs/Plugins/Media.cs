// Stand-in for Xam.Plugin.Media (Plugin.Media, .Abstractions, .Utils) and Plugin.Permissions: this device has no
// camera and no photo picker, so nothing is taken or picked.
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

    // No photo is ever taken or picked here, so no media file exists.
    public abstract class MediaFile
    {
        public abstract Stream GetStream();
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

        public bool IsCameraAvailable => false;
        public bool IsTakePhotoSupported => false;
        public bool IsPickPhotoSupported => false;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult<MediaFile>(null);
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
