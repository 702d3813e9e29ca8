/*
 * Shows a selected trip event as a dialog inside the navigation activity's dialog frame, with its
 * texts, images and media markers bound to a TripEventViewModel. OnCreateView inflates the layout,
 * attaches the click handlers, and builds and applies one binding set; OnDestroyView clears that
 * set so the next view is bound again. Taps on the back overlay or the content close the dialog by
 * unselecting the map annotation. The share button asks the parent map view model for a snapshot
 * share.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using FFImageLoading;
using FFImageLoading.Cross;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.ext;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.DCFlows.ForgotPassword;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Views.Navigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Fragment showing the details of a selected trip event.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.dialog_frame, true)]
    public class TripEventFragment : MvxFragment
    {
        private View _view;

        /// <summary>
        /// Taken from the host, which must be a NavigationActivity or the cast in OnCreateView
        /// throws InvalidCastException.
        /// </summary>
        private FrameLayout _fragmentFrame;

        /// <summary>
        /// Hides the base member of the same name; it is non-null only while a view exists, which
        /// the null check in OnCreateView relies on.
        /// </summary>
        new MvxFluentBindingDescriptionSet<TripEventFragment, TripEventViewModel> _bindingSet;

        /// <summary>
        /// Written only through the HasVideo binding; nothing in this class reads it beyond the
        /// property getter.
        /// </summary>
        private bool _hasVideo;

        private bool _hasDriverImage;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.EnsureBindingContextIsSet(inflater);

            // Inflated without a parent; the returned view is attached by the fragment manager.
            _view = this.BindingInflate(Resource.Layout.fragment_trip_event_dialog, null);

            _fragmentFrame = ((NavigationActivity)Host).DialogFrame;

            var eventNameTv = _view.FindViewById<TextView>(Resource.Id.DocEye_Text_View);
            var descriptionTv = _view.FindViewById<TextView>(Resource.Id.event_tripid_tv);
            var driverImageTp = _view.FindViewById<MvxCachedImageView>(Resource.Id.DriverImage_Image_View);
            var onlyPreviewTv = _view.FindViewById<TextView>(Resource.Id.OnlyPreview_Text_View);
            var companyLogoImageTp = _view.FindViewById<MvxCachedImageView>(Resource.Id.event_company_icon);
            var flagTv = _view.FindViewById<TextView>(Resource.Id.event_flag_tv);
            var driverNameTp = _view.FindViewById<TextView>(Resource.Id.event_driver_tv);
            var startTimeTv = _view.FindViewById<TextView>(Resource.Id.event_vehicle_tv);
            var eventAddressTv = _view.FindViewById<TextView>(Resource.Id.Vehicle_Driver_Rob_Button);
            var mapSelectedShareBtn = _view.FindViewById<ImageButton>(Resource.Id.MapSelected_Share_Button);
            var previewImage = _view.FindViewById<ImageView>(Resource.Id.event_preview);
            var videoImage = _view.FindViewById<ImageView>(Resource.Id.event_video);
            var driverImage = _view.FindViewById<ImageView>(Resource.Id.event_driver);
            var backBtnOverlay = _view.FindViewById<LinearLayout>(Resource.Id.back_button);
            var contentLayout = _view.FindViewById<LinearLayout>(Resource.Id.content_layout);
           
            // Each OnCreateView inflates new views, so the handlers attach to fresh widgets and
            // never pile up on old ones.
            backBtnOverlay.Click += CloseDialog;
            // Tapping the content area closes the dialog too, not just the back overlay.
            contentLayout.Click += CloseDialog;

            mapSelectedShareBtn.Click += (a, b) => ShareClick();

            // The set is built and applied once per view; OnDestroyView drops it, so a view
            // created again, e.g. on returning from the back stack, is bound again.
            if (this._bindingSet == null)
            {
                _bindingSet = this.CreateBindingSet<TripEventFragment, TripEventViewModel>();
                _bindingSet.Bind(this).For(v => v.HasVideo).To(vm => vm.HasVideo);
                _bindingSet.Bind(this).For(v => v.HasDriverImage).To(vm => vm.HasDriverImage);
                _bindingSet.Bind(eventNameTv).For(v => v.Text).To(vm => vm.Name);
                // Shows the same Name as the main title text.
                _bindingSet.Bind(onlyPreviewTv).For(v => v.Text).To(vm => vm.Name);
                _bindingSet.Bind(driverImageTp).For(v => v.ImagePath).To(vm => vm.ImageUrl);
                _bindingSet.Bind(descriptionTv).For(v => v.Text).To(vm => vm.Description);
                _bindingSet.Bind(companyLogoImageTp).For(v => v.ImagePath).To(vm => vm.CompanyLogo);
                _bindingSet.Bind(driverNameTp).For(v => v.Text).To(vm => vm.Driver);
                _bindingSet.Bind(flagTv).For(v => v.Text).To(vm => vm.ReturnedValue);
                _bindingSet.Bind(startTimeTv).For(v => v.Text).To(vm => vm.StartTime);
                _bindingSet.Bind(eventAddressTv).For(v => v.Text).To(vm => vm.EventAddress);
                // The Visibility converter turns the bool into a view visibility, so the preview
                // image shows only when the event has no media.
                _bindingSet.Bind(previewImage).For(v => v.Visibility).To(vm => vm.HasNoMedia).WithConversion("Visibility");
                _bindingSet.Bind(videoImage).For(v => v.Visibility).To(vm => vm.HasVideo).WithConversion("Visibility");
                _bindingSet.Bind(driverImage).For(v => v.Visibility).To(vm => vm.HasDriverImage).WithConversion("Visibility");
                _bindingSet.Apply();
            }
            return _view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _bindingSet = null;
        }

        /// <summary>
        /// The share type is set before the interaction is raised so its handler sees Snapshot; if
        /// DataContext is not a TripEventViewModel, the cast yields null and this throws
        /// NullReferenceException.
        /// </summary>
        public void ShareClick()
        {
            (DataContext as TripEventViewModel).ParentMapViewModel.ShareInfo.MapShareType = MapShareType.Snapshot;
            (DataContext as TripEventViewModel).ParentMapViewModel.ShareInteraction.Raise();
        }

        /// <summary>
        /// The fragment does not remove itself; closing is left to the parent map view model
        /// reacting to the unselected annotation.
        /// </summary>
        public void CloseDialog(object sender, EventArgs e)
        {
            (DataContext as TripEventViewModel).ParentMapViewModel.UnselectAnnotation();
        }

        /// <summary>
        /// Bound one way from the view model; the setter only stores the value and triggers no UI
        /// change.
        /// </summary>
        public bool HasVideo 
        { 
            get => _hasVideo;
            set
            {
                _hasVideo = value;
            }
        }

        /// <summary>
        /// Same pattern as HasVideo: the binding writes it, and the driver image visibility is
        /// bound separately to the view model.
        /// </summary>
        public bool HasDriverImage
        {
            get => _hasDriverImage;
            set
            {
                _hasDriverImage = value;
            }
        }
    }
}
