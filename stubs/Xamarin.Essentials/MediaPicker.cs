// Stand-in for Xamarin.Essentials' MediaPicker on Android: a photo is taken with the device's camera (the photo fed to
// Android.Host.Device.CameraPhoto) and given as a file in the temporary folder; with none fed, the capture is cancelled
// (null), as when the user backs out of the camera.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FileResult
    {
        internal FileResult(string fullPath) { FullPath = fullPath; }

        public string FullPath { get; }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> CapturePhotoAsync()
        {
            var photo = Android.Host.Device.CameraPhoto;
            if (photo == null)
                return Task.FromResult<FileResult>(null);
            var path = Path.Combine(Path.GetTempPath(), "IMG_" + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(path, photo);
            return Task.FromResult(new FileResult(path));
        }
    }
}
