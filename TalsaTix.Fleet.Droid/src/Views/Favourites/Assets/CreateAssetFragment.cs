/*
 * Fragment that shows the create/edit asset form for CreateAssetViewModel and keeps its views in
 * step with ViewModel.Asset. OnCreateView inflates the layout, loads the shake animation and finds
 * the view elements. OnResume binds them and attaches the register/deregister click handler, which
 * OnPause detaches again. The public properties do their work in their setters: they redraw the
 * tracking icon from a recoloured SVG, choose the asset image from bytes, a URL or a URI,
 * re-enable the form when loading ends, and shake the form when the model is invalid.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Com.Sollaza.Svgandroid;
using Microsoft.AppCenter.Analytics;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.Extensions;
using TalsaTix.Fleet.Core.Interfaces;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Assets;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Bindings.Factories.Interfaces;
using TalsaTix.Fleet.Droid.Classes.Helpers;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Controls.Containers.Interfaces;
using TalsaTix.Fleet.Droid.Presenters;
using TalsaTix.Fleet.Droid.Views.Activities;
using TalsaTix.Fleet.Droid.Views.Base;
using TalsaTix.Fleet.Droid.Views.Events;
using TalsaTix.Fleet.Droid.Views.Favourites.OptionsMenus;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views.Favourites.Assets
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true, popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]

    public partial class CreateAssetFragment : BaseFragment<CreateAssetViewModel>, IOnBackListener
    {
        /// <summary>
        /// Root view returned by base.OnCreateView; OnCreateView hands this same instance back to
        /// Android.
        /// </summary>
        private View _view;
        private RelativeLayout _createHeader;
        private RelativeLayout _editHeader;
        private TextView _assetname;
        private TextView _assetdefaultUser;
        private TalsaTixInputField _assetDescriptionEdit;
        private TalsaTixInputField _registrationNumberEdit;
        private TalsaTixInputField _fleetNumberEdit;
        private TalsaTixInputField _vinNumberEdit;
        private TalsaTixInputField _modelEdit;
        private TalsaTixInputField _yearEdit;
        private TalsaTixInputField _engineNumberEdit;
        private TalsaTixInputField _targetFuelConsumptionEdit;
        private TalsaTixInputField _colourEdit;
        private TalsaTixInputField _additionalMobileDevice;
        private TalsaTixInputField _assetNotes;
        private TalsaTixInputField _trackingIconContainer;
        private TalsaTixInputField _imeiEdit;
        private TalsaTixInputField _odometerEdit;
        private TalsaTixInputField _unitTypeInput;
        private TalsaTixInputField _overspeedingInput;
        private TalsaTixInputField _harshBrakingInput;
        private TalsaTixInputField _harshAccelerationInput;
        private ViewSwitcher _viewSwitcher;
        private Button _revertThresholds;
        /// <summary>
        /// Loaded once in OnCreateView and replayed on _viewSwitcher by the IsValid setter, so it
        /// must exist before IsValid is set.
        /// </summary>
        private Animation shakeAnimation;
        /// <summary>
        /// Only used through a null-conditional call in IsLoading, so when this is null that
        /// enabling step is skipped.
        /// </summary>
        private readonly IMenuItem _saveButton;
        private TalsaTixInputField _assetIdEdit;
        private ImageView _editAssetImage;
        private ImageView _editAssetImageCamera;
        private ImageView _createAssetImageCamera;
        private ImageView _createAssetImage;
        private Button _assetDetailsTab;
        private Button _unitActivationTab;
        private LinearLayout _assetDetailsContentView;
        private LinearLayout _unitActivationContentView;
        private LinearLayout _thresholdsContainer;
        private LinearLayout _thresholdsUnitContainer;
        private CheckBox _checkBoxThresholds;
        private TextView _registerDeregisterButton;

        private ImageButton _harshAccelerationInfo;
        private ImageButton _harshBrakingInfo;
        private ImageButton _overspeedingInfo;

        /// <summary>
        /// The base fragment inflates this layout, and FindViewElements then looks up the fields
        /// above inside it.
        /// </summary>
        protected override int FragmentLayoutId
            => Resource.Layout.Fragment_CreateAsset;

        private bool _setIcon;
        private string _assetTypeImage;
        private bool _isLoading;
        private bool? _isAssetDetailsSelected;
        private MvxFluentBindingDescriptionSet<CreateAssetFragment, CreateAssetViewModel> _bindingSet;

        private ImageView _manuallyEnterAssetDetailsToggleButton;
        private TextView _manuallyEnterAssetDetailsText;
        private TextView _decodeVinButton;
        private TextView _assetIdHelp;
        private TalsaTixInputField _makeEdit;
        private TalsaTixInputField _talsatixAccountNumberEdit;
        private TalsaTixInputField _assetTypeContainer;
        private TalsaTixInputField _sitecontainer;
        private TalsaTixInputField _defaultUserContainer;
        private TalsaTixInputField _countryContainer;
        private TalsaTixInputField _fuelTypeContainer;
        private LinearLayout _subscriptionManagementBanner;
        private TextView _bannerTopText;
        private TextView _bannerBottomText;

        /// <summary>
        /// Blocks while WebClient downloads the whole response, so it is only called from the
        /// Task.Run in AssetTypeImage. Returns null for a null or empty response, and DownloadData
        /// exceptions reach the caller. BitmapFactory can also return null for bytes it cannot
        /// decode.
        /// </summary>
        private Bitmap GetImageBitmapFromUrl(string url)
        {
            Bitmap imageBitmap = null;

            using (var webClient = new WebClient())
            {
                var imageBytes = webClient.DownloadData(url);
                if (imageBytes != null && imageBytes.Length > 0)
                {
                    imageBitmap = BitmapFactory.DecodeByteArray(imageBytes, 0, imageBytes.Length);
                }
            }

            return imageBitmap;
        }

        /// <summary>
        /// Setting true redraws the tracking icon from ViewModel.Asset. Setting false, or a missing
        /// asset or blank Icon, only stores the flag and leaves the current drawable in place.
        /// </summary>
        public bool SetIcon
        {
            get => _setIcon;
            set
            {
                _setIcon = value;

                if (_setIcon)
                {
                    // Get image based on assetType
                    if (ViewModel.Asset != null && !string.IsNullOrWhiteSpace(ViewModel.Asset.Icon))
                    {
                        // Each lookup takes the value of the first pair whose key matches the
                        // asset's setting. An unknown or unset key yields null, so the default
                        // colour or icon is used instead.
                        var colour = AssetIcon.AssetIconColours()
                                .Where(s => s.Key == ViewModel.Asset.IconColour)
                                .Select(s => s.Value)
                                .FirstOrDefault()
                            ?? AssetIcon.DefaultAssetIconColour.Value;
                        var imageName = AssetIcon.AssetIcons()
                                .Where(s => s.Key == ViewModel.Asset.Icon)
                                .Select(s => s.Value)
                                .FirstOrDefault()
                            ?? AssetIcon.DefaultAssetIcon.Value;

                        // Both values are parsed as hex ARGB strings into signed ints; an
                        // eight-digit value with a high first digit comes out negative, as an
                        // Android colour int does.
                        var searchColour = int.Parse("FF231f20", NumberStyles.HexNumber);
                        var replaceColour = int.Parse(colour, NumberStyles.HexNumber);

                        // Loads the named SVG from the app assets and swaps searchColour for
                        // replaceColour while parsing, which is how the icon takes on the asset's
                        // colour.
                        var svg = SVGParser.GetSVGFromAsset(Context.Assets, imageName, searchColour, replaceColour);

                        // PictureDrawable content is drawn through a software layer, because
                        // hardware-accelerated canvases may not render it.
                        _trackingIconContainer.ReadonlyImageView.SetLayerType(LayerType.Software, null);
                        _trackingIconContainer.ReadonlyImageView.SetBackgroundColor(Color.Transparent);

                        // The cast requires the image view's parent to be a RelativeLayout. Width
                        // and height both use the action bar height, so the icon is drawn square.
                        var layoutParams = (RelativeLayout.LayoutParams)_trackingIconContainer.ReadonlyImageView.LayoutParameters;
                        layoutParams.Width = (int)Resources.GetDimension(Resource.Dimension.actionbar_height);
                        layoutParams.Height = (int)Resources.GetDimension(Resource.Dimension.actionbar_height);
                        _trackingIconContainer.ReadonlyImageView.LayoutParameters = layoutParams;
                        _trackingIconContainer.ReadonlyImageView.SetImageDrawable(svg.CreatePictureDrawable());
                    }
                }
            }
        }

        /// <summary>
        /// The assigned value is only stored. The shown image comes from ViewModel.Asset in a fixed
        /// order of priority: the picked image bytes, then ImageUrl unless the image was marked
        /// deleted, then the asset-type image URI.
        /// </summary>
        public string AssetTypeImage
        {
            get => _assetTypeImage;
            set
            {
                _assetTypeImage = value;

                // Get image based on assetType
                if (ViewModel.Asset != null)
                {
                    if (ViewModel.Asset.SelectedAssetImage?.Length > 0)
                    {
                        // Bytes that cannot be decoded give a null bitmap, which leaves both image
                        // views empty.
                        var assetTypeImage = BitmapFactory.DecodeByteArray(ViewModel.Asset.SelectedAssetImage, 0, ViewModel.Asset.SelectedAssetImage.Length);
                        _editAssetImage.SetImageBitmap(assetTypeImage);
                        _createAssetImage.SetImageBitmap(assetTypeImage);
                    }
                    else if (!string.IsNullOrWhiteSpace(ViewModel.Asset.ImageUrl) && !ViewModel.Asset.IsDeletedAssetImage)
                    {
                        // Downloaded off the UI thread and shown once it arrives; a failed download
                        // is reported and leaves the images as they are.
                        var imageUrl = ViewModel.Asset.ImageUrl;
                        // imageUrl is copied into a local first, so the download uses the URL as
                        // it stood when the setter ran.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            var imageBitmap = GetImageBitmapFromUrl(imageUrl);
                            // If the fragment has lost its activity by the time the download ends,
                            // Activity is null and neither view is updated. A null bitmap clears
                            // both views.
                            Activity?.RunOnUiThread(() =>
                            {
                                _editAssetImage.SetImageBitmap(imageBitmap);
                                _createAssetImage.SetImageBitmap(imageBitmap);
                            });
                        }).FireAndForget();
                    }
                    else if (!string.IsNullOrEmpty(ViewModel.Asset.AssetTypeImage))
                    {
                        var imageUri = AndroidImageUriHelper.ParseAndroidUri(ViewModel.Asset.AssetTypeImage);
                        _editAssetImage.SetImageURI(imageUri);
                        _createAssetImage.SetImageURI(imageUri);
                    }

                    // This check runs after the branches above, so without an asset type the
                    // create header shows the camera placeholder even if an image was just set.
                    // The edit image keeps its picture, and a download still in progress can
                    // replace the placeholder later.
                    if (ViewModel.Asset.AssetType == null)
                    {
                        // Picks the camera drawable that matches the light or dark theme in the
                        // shared context.
                        var backgroundImageResourceId = ViewModel.SharedContext.IsLight
                                ? Resource.Drawable.ic_camera_light
                                : Resource.Drawable.ic_camera_dark;

                        _createAssetImage.SetImageResource(backgroundImageResourceId);
                    }
                }
            }
        }

        /// <summary>
        /// Only the change to false acts: it copies the odometer into its field and re-enables
        /// saving and the view switcher. Setting true changes nothing in the views.
        /// </summary>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;

                if (!_isLoading && _odometerEdit != null)
                {
                    // A null Odometer puts null text into the field.
                    _odometerEdit.Text = ViewModel.Asset.Odometer?.Value;
                }

                if (!_isLoading)
                {
                    _saveButton?.SetEnabled(true);
                    _viewSwitcher.Enabled = true;
                }
            }
        }

        /// <summary>
        /// The stored value does not decide the shake; the setter reads ViewModel.IsModelValid at
        /// that moment and plays shakeAnimation on the switcher whenever the model is invalid.
        /// </summary>
        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;

                if (!ViewModel.IsModelValid)
                {
                    _viewSwitcher.StartAnimation(shakeAnimation);
                }
            }
        }

        /// <summary>
        /// Fields are found here, once per created view. Code that runs later, such as the property
        /// setters and OnResume, relies on them being set.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            shakeAnimation = AnimationUtils.LoadAnimation(Context, Resource.Animation.shake);
            FindViewElements();

            return _view;
        }

        /// <summary>
        /// Binding and subscribing happen on every resume, and OnPause removes the same handler.
        /// That pairing keeps a single Click subscription through repeated pause and resume cycles.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            BindViewElements();
            _registerDeregisterButton.Click += RegisterDeregisterButtonOnClick;
        }

        public override void OnPause()
        {
            _registerDeregisterButton.Click -= RegisterDeregisterButtonOnClick;
            base.OnPause();
        }

        /// <summary>
        /// Only hides the soft keyboard; the register or deregister action itself is not performed
        /// here.
        /// </summary>
        private void RegisterDeregisterButtonOnClick(object sender, EventArgs e)
        {
            BaseActivity.HideSoftKeyboard();
        }
    }
}
