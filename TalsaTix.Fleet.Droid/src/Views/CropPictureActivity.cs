/*
 * Lets the user crop an image to a square and hands the saved result back to the calling activity.
 * The image arrives as a URI string in the "crop:request" extra, and OnCreate loads it into the
 * crop view. The checkmark menu item starts an asynchronous 400x400 crop. The crop view's
 * completion event, which is subscribed only between OnStart and OnStop, writes the bitmap as a
 * JPEG in the temp directory. It then returns the file path under "crop:result" with Result.Ok.
 * The close icon finishes without setting a result.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Com.Theartofdev.Edmodo.Cropper;
using Java.Lang;
using TalsaTix.Fleet.Droid.Views.Utils;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using System.IO;
using System.Threading.Tasks;
using static Com.Theartofdev.Edmodo.Cropper.CropImageView;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TalsaTix.Fleet.Droid.Views
{
    [Activity(Theme = "@style/_TalsaTixNoBar", LaunchMode = LaunchMode.SingleTop, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateAlwaysHidden)]
    public class CropPictureActivity : AppCompatActivity
    {
        private CropImageView _cropImageView;
        /// <summary>
        /// Used as both width and height of the requested crop, so together with the 1:1 ratio the
        /// output is asked for at 400x400.
        /// </summary>
        private const int _cropImageSize = 400;
        /// <summary>
        /// The name is fixed, so each crop overwrites the file written by the previous one.
        /// </summary>
        private const string _imageFileName = "temp_selected_image";
        private const string _imageFileExtension = ".jpg";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            this.SetOrientation();

            base.OnCreate(savedInstanceState);

            // Inicializo la vista
            this.SetContentView(Resource.Layout.cropimageview);

            // Seteo el custom toolbar
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);
            // Only the navigation icon shows; tapping it reaches OnOptionsItemSelected as
            // Android.Resource.Id.Home.
            SupportActionBar.SetDisplayHomeAsUpEnabled(false);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            // Seteo el custom icon para el back y el toolbar text
            toolbar.NavigationIcon = ContextCompat.GetDrawable(this, Resource.Drawable.close_white);
            var toolbarTitle = FindViewById<TextView>(Resource.Id.toolbarTitle);
            toolbarTitle.Text = LanguageResolver.CropImagePageTitle;

            // Obtengo la imagen a cortar
            var imageUri = Intent.GetStringExtra("crop:request");

            // Inicializo el view para cortar imágenes
            _cropImageView = FindViewById<CropImageView>(Resource.Id.cropImageView);
            // Loading is asynchronous, so the image may appear after OnCreate returns.
            _cropImageView.SetImageUriAsync(Android.Net.Uri.Parse(imageUri));

            // Configuro el ratio del recuadro
            _cropImageView.SetFixedAspectRatio(true);
            // Together with the fixed ratio this keeps the crop window square, matching the square
            // output size.
            _cropImageView.SetAspectRatio(1, 1);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The item id ccmiCrop is what OnOptionsItemSelected matches to start the crop.
            var menuItem = menu.Add(Android.Views.Menu.First, Resource.Id.ccmiCrop, 2, LanguageResolver.Save);
            menuItem.SetShowAsAction(ShowAsAction.Always);
            menuItem.SetIcon(Resource.Drawable.ic_checkmark);

            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;

                case Resource.Id.ccmiCrop:
                    // Nothing is returned here; the bitmap arrives later through
                    // CropImageComplete, which is handled only while the activity is started.
                    _cropImageView.GetCroppedImageAsync(_cropImageSize, _cropImageSize);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnStart()
        {
            // Pairing this with the removal in OnStop keeps exactly one subscription per start and
            // stops the handler firing while stopped.
            _cropImageView.CropImageComplete += CropImageViewCompleteAsync;
            base.OnStart();
        }

        protected override void OnStop()
        {
            _cropImageView.CropImageComplete -= CropImageViewCompleteAsync;
            base.OnStop();
        }

        /// <summary>
        /// The file path passed back is null when TempStoreFileImage could not save the bitmap.
        /// </summary>
        private async void CropImageViewCompleteAsync(object sender, CropImageCompleteEventArgs e)
        {
            var filePath = await TempStoreFileImage(e.P1.Bitmap, _imageFileName);

            var intent = new Intent();
            // Copies the incoming extras, including "crop:request", so the caller gets its request
            // back next to the result.
            intent.PutExtras(Intent);
            intent.PutExtra("crop:result", filePath);
            SetResult(Result.Ok, intent);
            Finish();
        }

        /// <summary>
        /// Saves a tmp image in the device.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        /// <param name="name">The name.</param>
        public async Task<string> TempStoreFileImage(Bitmap bitmap, string name)
        {
            // For name "temp_selected_image" this gives "<temp dir>/temp_selected_image.jpg".
            var imageFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), name + _imageFileExtension);

            try
            {
                // Create truncates, so no bytes of an older, larger file are left behind.
                using (var outStream = new FileStream(imageFile, FileMode.Create))
                {
                    // JPEG quality 70 on the 0–100 scale trades some detail for a smaller file.
                    await bitmap.CompressAsync(Bitmap.CompressFormat.Jpeg, 70, outStream);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("Unable to save image", ex, nameof(CropPictureActivity), nameof(TempStoreFileImage), false);
                // No path when saving failed, so the caller reads no image.
                return null;
            }

            return imageFile;
        }

        /// <summary>
        /// Adds result Uri to the given intent
        /// </summary>
        protected Intent GetResultIntent(Android.Net.Uri uri, Exception error, int sampleSize)
        {
            // Packs the crop view's current state (source URI, crop points and rect, rotation,
            // whole-image rect) with the given output URI, error and sample size.
            var result = new CropImage.ActivityResult(_cropImageView.ImageUri, uri, error,
                _cropImageView.GetCropPoints(), _cropImageView.CropRect, _cropImageView.RotatedDegrees,
                _cropImageView.WholeImageRect, sampleSize);

            Intent intent = new Intent();
            intent.PutExtras(Intent);
            // The result travels under "CROP_IMAGE_EXTRA_RESULT" alongside the copied original
            // extras.
            intent.PutExtra("CROP_IMAGE_EXTRA_RESULT", result);
            return intent;
        }
    }
}
