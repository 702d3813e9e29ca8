/*
 * Gets image bytes from the gallery or the camera and always routes them through an in-app crop
 * screen before returning them. Each public call stores a fresh TaskCompletionSource and starts an
 * activity, and ProcessMvxIntentResult then moves the flow forward by request code: a pick or
 * camera result starts cropping, and a crop result is read back from a temporary file into the
 * task. Any cancel, missing data or unexpected code finishes the task with an empty array instead
 * of throwing, so callers must treat zero bytes as "no picture". Only one request can be
 * outstanding, since a new call replaces the stored task source and camera URI.
 */
using Android.Content;
using Android.App;
using Plugin.Permissions.Abstractions;
using System;
using Android.Net;
using System.IO;
using Android.Graphics;
using System.Threading.Tasks;
using Android.OS;
using Android.Provider;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Platform.UserInteraction;
using TalsaTix.Fleet.Droid.Views.Favourites;
using TalsaTix.Fleet.Language;
using MvvmCross;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.UserInteraction;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views.Base;
using Android.Runtime;
using TalsaTix.Fleet.Utilities.Platform.PictureChooser;
using Uri = Android.Net.Uri;
using TalsaTix.Fleet.Droid.Views;

namespace TalsaTix.Fleet.Droid.Platform.PictureChooser
{
    using System = global::System;
    [Preserve(AllMembers = true)]
    public class PictureChooser : MvxAndroidTask, IPictureChooser
    {
        /// <summary>
        /// These request codes are the only way ProcessMvxIntentResult tells the three stages
        /// apart, so they must stay distinct.
        /// </summary>
        internal const int PickFromCameraResult = 20001;
        internal const int PickFromFileResult = 20002;
        internal const int CropImageResult = 20003;

        /// <summary>
        /// Intent extra keys shared with CropPictureActivity: the source image URI goes out under
        /// the request key and a file name comes back under the result key.
        /// </summary>
        internal const string CropImageRequest = "crop:request";
        internal const string CropImageData = "crop:result";

        private IMvxLog _log;
        private Uri _cachedUriLocation;
        /// <summary>
        /// Shared by every stage of the current request; each new Choose or Take call replaces it,
        /// so only the latest caller's task is completed.
        /// </summary>
        private TaskCompletionSource<byte[]> _tcs;

        public PictureChooser(IMvxLogProvider logProvider)
        {
            _log = logProvider.GetLogFor<PictureChooser>();
        }

        public Task<byte[]> ChoosePictureFromLibraryAsync(object sender)
        {
            _tcs = new TaskCompletionSource<byte[]>();

            var imageIntent = new Intent(Intent.ActionPick);
            imageIntent.SetType("image/*");
            StartActivityForResult(PickFromFileResult, imageIntent);

            return _tcs.Task;
        }

        public Task<byte[]> TakePictureAsync(object sender)
        {
            _tcs = new TaskCompletionSource<byte[]>();

            var userInteractions = Mvx.Resolve<IUserInteraction>();

            InvokeOnMainThread(async () =>
            {
                // Camera and storage permission are requested together on the main thread, each
                // with its own rationale and settings texts.
                var permissions = await userInteractions.CheckPermission(
                    PermissionRequest.NewRequest(
                        Permission.Camera,
                        LanguageResolver.CameraPermissionRationale,
                        LanguageResolver.CameraPermissionRationaleTitle,
                        LanguageResolver.CameraPermissionSettings,
                        LanguageResolver.CameraPermissionSettingsTitle),
                    PermissionRequest.NewRequest(
                        Permission.Storage,
                        LanguageResolver.PermissionStorageRationale,
                        LanguageResolver.PermissionStorageRationaleTitle,
                        LanguageResolver.PermissionStorageSettings,
                        LanguageResolver.PermissionStorageTitle)
                        ).ConfigureAwait(true);

                // Both permissions must be granted; if either is refused the task completes at
                // once with an empty array.
                if (permissions[Permission.Camera] == Common.Enums.PermissionResponse.Granted &&
                    permissions[Permission.Storage] == Common.Enums.PermissionResponse.Granted)
                {
                    var imageIntent = new Intent(MediaStore.ActionImageCapture);
                    // The URI is kept in a field because the camera result carries no data of its
                    // own; the capture is read back from this location when the result arrives.
                    _cachedUriLocation = GetNewImageUri();
                    imageIntent.PutExtra(MediaStore.ExtraOutput, _cachedUriLocation);
                    imageIntent.PutExtra("outputFormat", Bitmap.CompressFormat.Jpeg.ToString());
                    imageIntent.PutExtra("return-data", true);
                    StartActivityForResult(PickFromCameraResult, imageIntent);
                }
                else
                {
                    Cancel();
                }
            }, true);

            return _tcs.Task;
        }

        private Uri GetNewImageUri()
        {
            var values = new ContentValues();
            var contentResolver = Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext.ContentResolver;
            // Inserts an empty row into external image storage so the camera has a URI to write
            // its capture into.
            var uri = contentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, values);

            return uri;
        }

        /// <summary>
        /// Completing with an empty array rather than cancelling the task keeps awaiting callers
        /// free of exception handling.
        /// </summary>
        private void Cancel()
        {
            _tcs.SetResult(new byte[] { });
        }

        /// <summary>
        /// This method is a result listener and it will trigger on the main thread.
        /// </summary>
        /// <param name="result">The mvx intent result</param>
        protected override void ProcessMvxIntentResult(MvxIntentResultEventArgs result)
        {
            _log.Trace("ProcessMvxIntentResult started...");

            // Any result code other than Canceled, not just OK, is treated as success here.
            if (result.ResultCode != Result.Canceled)
            {
                if (result.RequestCode == PickFromFileResult)
                {
                    // A gallery pick returns the chosen image's URI in the result intent; a null
                    // intent or URI leads to Cancel in CropPictureWithUri.
                    var uri = result.Data?.Data;
                    CropPictureWithUri(uri);
                }
                else if (result.RequestCode == PickFromCameraResult)
                {
                    CropPictureWithUri(_cachedUriLocation);
                }
                else if (result.RequestCode == CropImageResult)
                {
                    ProcessCroppedImage(result.Data);
                }
                else
                {
                    // Request codes not issued by this class end the current request with an empty
                    // result.
                    _log.Trace("Unexpected request received from MvxIntentResult - request was {0}", result.RequestCode);
                    Cancel();
                }
            }
            else
            {
                // A cancelled camera took no picture, so the row made for it is removed.
                if (result.RequestCode == PickFromCameraResult && _cachedUriLocation != null)
                {
                    Mvx.Resolve<IMvxAndroidGlobals>().ApplicationContext.ContentResolver.Delete(_cachedUriLocation, null, null);
                }
                Cancel();
            }
        }

        private void CropPictureWithUri(Uri uri)
        {
            if (uri != null)
            {
                // Whatever the image source, the crop activity is started with the URI as a
                // string, and its result re-enters ProcessMvxIntentResult under CropImageResult.
                var cropIntent = new Intent(Android.App.Application.Context, typeof(CropPictureActivity));
                cropIntent.PutExtra(CropImageRequest, uri.ToString());
                StartActivityForResult(CropImageResult, cropIntent);
            }
            else
            {
                Cancel();
            }
        }

        private void ProcessCroppedImage(Intent intent)
        {
            if (intent != null)
            {
                // The crop screen hands back a file name, which is resolved against the system
                // temp directory in ReadImageFromDisk.
                var stringData = intent.GetStringExtra(CropImageData);
                var filesData = ReadImageFromDisk(stringData);
                _tcs.SetResult(filesData);
            }
            else
            {
                Cancel();
            }
        }

        private byte[] ReadImageFromDisk(string filename)
        {
            try
            {
                // A null file name makes Path.Combine throw, which lands in the catch block below
                // and yields an empty array.
                var fullPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), filename);
                return System.IO.File.ReadAllBytes(fullPath);
            }
            catch (Exception ex)
            {
                // Read failures are reported through ErrorHandler and then give the same empty
                // result as a cancel.
                ErrorHandler.HandleError(
                    "Unable to read stored image",
                    ex,
                    nameof(PictureChooser),
                    nameof(ReadImageFromDisk),
                    false);
                return new byte[] { };
            }
        }
    }
}
