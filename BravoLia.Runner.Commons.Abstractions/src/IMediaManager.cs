/*
 * Contract for photo access: async initialization, camera and photo capability flags, and an async
 * pick that yields the photo as a Stream.
 */
using System.IO;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IMediaManager
    {
        Task<bool> Initialize();

        bool IsCameraAvailable { get; }

        bool IsTakePhotoSupported { get; }

        bool IsPickPhotoSupported { get; }

        Task<Stream> PickPhotoAsync();

        /// <summary>
        /// Receives a permission request result; the grant results are typed as object.
        /// </summary>
        void OnRequestPermissionsResult(int requestCode, string[] permissions, object grantResults);
    }
}
