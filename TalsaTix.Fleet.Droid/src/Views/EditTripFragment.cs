/*
 * Builds the Android screen for editing a trip and ties its controls to the view model's trip data
 * through MvvmCross bindings. OnCreateView gets the root view from the base class, then
 * FindViewElements looks up and sets up the controls, then BindViewElements connects them. The
 * binding step must come after the lookup, because the bindings use the fields it fills in. The
 * map area is sized from the screen width and hidden on tablets. IsLoading and IsDirty take their
 * values from the view model through the bindings.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Utils;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Language;
using MvvmCross.Platforms.Android;
using System;
using Android.Content;
using TalsaTix.Fleet.Core.Messenger;
using MvvmCross.Plugin.Messenger;

namespace TalsaTix.Fleet.Droid.Views
{
    /// <summary>
    /// Shown inside content_frame of the navigation container's activity; the true argument puts
    /// the fragment on the back stack.
    /// </summary>
    [MvxFragmentPresentation(
          typeof(NavigationContainerViewModel),
        Resource.Id.content_frame,
        true)]
    public class EditTripFragment : BaseFragment<EditTripViewModel>, IOnBackListener
    {
        #region Fields

        private View _view;
        private FrameLayout _mapFrame;
        private TalsaTixInputField _tripClassificationType, _fromAddress, _toAddress, _commentsEdit;
        private bool _isLoading;
        private ScrollView _scrollView;
        private LinearLayout _contentView;
        #endregion

        #region Properties

        protected override int FragmentLayoutId => Resource.Layout.EditTripView;

        /// <summary>
        /// Filled in by the IsLoading binding; _scrollView must already be found when the first
        /// value arrives.
        /// </summary>
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                _isLoading = value;

                // The setter only ever turns scrolling back on when loading ends; it never turns
                // it off.
                if (!_isLoading)
                {
                    _scrollView.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Mirrors Trip.IsDirty through the binding set.
        /// </summary>
        public bool IsDirty { get; set; }

        #endregion

        #region Lifecycle Methods

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Lets the fragment take part in the host's options menu.
            HasOptionsMenu = true;

            #region  Inflate XML

            // The returned root view is the one every FindViewById below searches.
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            #endregion  Inflate XML

            FindViewElements();

            #region Bind

            BindViewElements();

            #endregion

            // Gone removes the map frame from the layout, so it takes up no space.
            if (Activity.IsTablet())
                _mapFrame.Visibility = ViewStates.Gone;

            return _view;
        }

        private void FindViewElements()
        {
            _mapFrame = _view.FindViewById<FrameLayout>(Resource.Id.mapFrame);

            var metrics = Resources.DisplayMetrics;
            // The height is 60% of the screen width, cut down to a whole number, so a
            // 1080-pixel-wide screen gives a 648-pixel map area.
            _mapFrame.LayoutParameters.Height = (int)(metrics.WidthPixels * 0.6);

            _tripClassificationType = _view.FindViewById<TalsaTixInputField>(Resource.Id.recordTripClassificationType);
            _tripClassificationType.SetActionIconSource(Resource.Drawable.chevron_right);
            // Read-only, so its value appears in ReadonlyTextView and it is changed through the
            // bound click command, not by typing.
            _tripClassificationType.ReadOnly = true;
            _tripClassificationType.TitleText = LanguageResolver.TripClassification;
            // The prompt text is shown until a classification is chosen.
            _tripClassificationType.Text = LanguageResolver.TripClassificationSelect;

            _fromAddress = _view.FindViewById<TalsaTixInputField>(Resource.Id.fromAddressFrame);
            _fromAddress.FieldIsRequired = true;
            _fromAddress.Type = TalsaTixInputField.InputType.Action;
            // The address fields are disabled, so their text comes only from the trip address
            // bindings.
            _fromAddress.Enabled = false;
            _fromAddress.SetActionIconSource(Resource.Drawable.location_arrow);
            _fromAddress.TitleText = LanguageResolver.FromAddress;

            _toAddress = _view.FindViewById<TalsaTixInputField>(Resource.Id.toAddressFrame);
            _toAddress.FieldIsRequired = true;
            _toAddress.Type = TalsaTixInputField.InputType.Action;
            _toAddress.Enabled = false;
            _toAddress.SetActionIconSource(Resource.Drawable.location_crosshairs);
            _toAddress.TitleText = LanguageResolver.ToAddress;

            _commentsEdit = _view.FindViewById<TalsaTixInputField>(Resource.Id.recordCommentsEdit);
            _commentsEdit.TitleText = LanguageResolver.Comments;

            _contentView = _view.FindViewById<LinearLayout>(Resource.Id.contentView);
            _scrollView = _view.FindViewById<ScrollView>(Resource.Id.scrollView);
        }

        private void BindViewElements()
        {
            #region  Bind 

            // No binding in this set takes effect until Apply is called.
            var set = this.CreateBindingSet<EditTripFragment, EditTripViewModel>();

            set.Bind(this)
               .For(v => v.IsLoading)
               .To(vm => vm.IsLoading);

            set.Bind(this)
               .For(v => v.IsDirty)
               .To(vm => vm.Trip.IsDirty);

            set.Bind(_tripClassificationType)
               .For(v => v.BindClick())
               .To(vm => vm.TripClassificationCommand);

            // Follows the nested path Trip.Classification.Name, so replacing the trip or its
            // classification updates the label.
            set.Bind(_tripClassificationType.ReadonlyTextView)
               .For(v => v.Text)
               .To(vm => vm.Trip.Classification.Name);

            set.Bind(_fromAddress.ReadonlyTextView)
               .For(v => v.Text)
               .To(vm => vm.Trip.StartAddressForTrip);

            set.Bind(_toAddress.ReadonlyTextView)
               .For(v => v.Text)
               .To(vm => vm.Trip.EndAddressForTrip);

            set.Bind(_commentsEdit)
               .For(v => v.Text)
               .To(vm => vm.Comments);

            // Activates every binding in the set at once; the current view model values are pushed
            // into the view here.
            set.Apply();

            #endregion  Bind    
        }

        #endregion
    }
}
