/*
 * Shows details of the map's active trail in the navigation dialog frame. OnCreateView inflates
 * the layout with MvvmCross binding and binds the icon and text views to TrailPositionViewModel
 * and its ParentMapViewModel.ActiveTrail. It also wires the direction and share images to
 * commands. After binding, InitialiseImages picks the status background once from the trail's
 * movement status. That background is therefore not bound and does not follow later status
 * changes.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Droid.Views;
using TalsaTix.Fleet.Droid.Views.Navigation;
using TalsaTix.Fleet.Core;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Droid.Support.V4;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using MvvmCross.Platforms.Android;
using Android.Content;
using Android.Graphics.Drawables;
using FFImageLoading.Cross;
using MvvmCross.Binding.BindingContext;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Maps;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using TalsaTix.Fleet.Core.ViewModels.Tracking;
using TalsaTix.Fleet.Core.MVP.Events;
using static TalsaTix.Fleet.Droid.Helpers.CollapsedActionButtonHelper;
using TalsaTix.Fleet.Core.Controls;

namespace TalsaTix.Fleet.Droid.Views
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.dialog_frame, true)]
    public class TrailPositionFragment : MvxFragment
    {
        private LinearLayout _backgroundStatus;
        private View _view;
        private FrameLayout _fragmentFrame;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The binding context must exist before BindingInflate, which attaches the bindings
            // declared in the layout to it.
            this.EnsureBindingContextIsSet();

            _view = this.BindingInflate(Resource.Layout.trail_position_fragment, null);
            // The host is expected to be a NavigationActivity. With any other host the as-cast
            // yields null and this line throws.
            _fragmentFrame = (this.Host as NavigationActivity).DialogFrame;

            var image = _view.FindViewById<MvxCachedImageView>(Resource.Id.icon);
            _backgroundStatus = _view.FindViewById<LinearLayout>(Resource.Id.backgroundStatus);
            var dateTime = _view.FindViewById<TextView>(Resource.Id.date);
            var address = _view.FindViewById<TextView>(Resource.Id.address);
            var coordinates = _view.FindViewById<TextView>(Resource.Id.coordinates);
            var exportName = _view.FindViewById<TextView>(Resource.Id.exportName);
            var typeName = _view.FindViewById<TextView>(Resource.Id.typename);
            var speed = _view.FindViewById<TextView>(Resource.Id.speed);
            var direction = _view.FindViewById<ImageView>(Resource.Id.direction);
            var shareIcon = _view.FindViewById<ImageView>(Resource.Id.shareIcon);

            var set = this.CreateBindingSet<TrailPositionFragment, TrailPositionViewModel>();

            set.Bind(image)
                .For(v => v.BindAssetImage())
                .To(vm => vm.ParentMapViewModel.ActiveTrail.Instance);

            set.Bind(dateTime)
                .For(v => v.Text)
                .To(vm => vm.TimeStampStr);
            set.Bind(address)
                .For(v => v.Text)
                .To(vm => vm.ParentMapViewModel.ActiveTrail.Name);
            // Several views show properties that differ from their ids: coordinates shows
            // AssociatedName, exportName shows ReverseGeo and typename shows DisplayDirection.
            set.Bind(coordinates)
                .For(v => v.Text)
                .To(vm => vm.ParentMapViewModel.ActiveTrail.AssociatedName);
            set.Bind(exportName)
                .For(v => v.Text)
                .To(vm => vm.ReverseGeo);

            set.Bind(typeName)
                .For(v => v.Text)
                .To(vm => vm.DisplayDirection);
            set.Bind(speed)
                .For(v => v.Text)
                .To(vm => vm.DisplaySpeed);

            // Tapping the direction image runs ToggleActiveTrailCommand; it does not show a
            // direction.
            set.Bind(direction)
                .For(v => v.BindClick())
                .To(vm => vm.ToggleActiveTrailCommand);
            set.Bind(shareIcon)
                .For(v => v.BindClick())
                .To(vm => vm.ShareCommand);


            set.Apply();
            // This runs after Apply and reads DataContext directly. It therefore needs the view
            // model, its ParentMapViewModel and ActiveTrail to be non-null at this point.
            InitialiseImages();

            return _view;
        }

        private void InitialiseImages()
        {
            // A null MovementStatus counts as Stopped. Otherwise the string is parsed by enum
            // member name: "Moving" selects the moving background, and a string that names no
            // member makes Enum.Parse throw.
            switch ((DataContext as TrailPositionViewModel).ParentMapViewModel.ActiveTrail.MovementStatus != null ? Enum.Parse(typeof(MovingStatus), (DataContext as TrailPositionViewModel).ParentMapViewModel.ActiveTrail.MovementStatus) as MovingStatus? : MovingStatus.Stopped)
            {
                case MovingStatus.Paused:
                    _backgroundStatus.SetBackgroundResource(Resource.Drawable.activeTrailPaused);
                    break;
                case MovingStatus.Moving:
                    _backgroundStatus.SetBackgroundResource(Resource.Drawable.activeTrailMoving);
                    break;
                case MovingStatus.Stopped:
                    _backgroundStatus.SetBackgroundResource(Resource.Drawable.activeTrailStopped);
                    break;
                // Any other MovingStatus value leaves the layout's own background in place.
                default:
                    break;
            }
        }
    }
}
