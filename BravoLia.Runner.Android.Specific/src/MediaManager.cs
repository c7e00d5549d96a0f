/*
 * Wraps the cross-platform media plugin to check camera capabilities and pick photos, and passes
 * permission results on to the permissions plugin. Initialize must run before picking, because it
 * gives the plugin the current top activity and then initializes it.
 */
using Plugin.CurrentActivity;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using System.IO;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;

namespace BravoLia.Runner.Android.Specific
{
    public class MediaManager : IMediaManager
    {
        #region IMediaManager Implementation
        public bool IsCameraAvailable
        {
            get { return CrossMedia.Current.IsCameraAvailable; }
        }

        public bool IsTakePhotoSupported
        {
            get { return CrossMedia.Current.IsTakePhotoSupported; }
        }

        public bool IsPickPhotoSupported
        {
            get { return CrossMedia.Current.IsPickPhotoSupported; }
        }

        public Task<bool> Initialize()
        {
            CrossCurrentActivity.Current.Activity = Mvx.IoCProvider.Resolve<MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity>().Activity;
            return CrossMedia.Current.Initialize();
        }

        /// <summary>
        /// grantResults arrives untyped and is cast to the Android permission array, so callers
        /// must pass that array type or the cast throws.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, (global::Android.Content.PM.Permission[])grantResults);
        }

        public async Task<Stream> PickPhotoAsync()
        {
            MediaFile file = await CrossMedia.Current.PickPhotoAsync(
               new PickMediaOptions { ModalPresentationStyle = MediaPickerModalPresentationStyle.FullScreen });

            // When the plugin returns no file, as when nothing is picked, the result is null
            // instead of a stream.
            if (file == null)
                return null;
            return file.GetStream();
        }

        #endregion
    }
}
