/*
 * Plays a video full screen inside the navigation container's dialog frame. OnCreateView switches
 * the activity to full screen with a hidden status bar and sensor-driven portrait orientation,
 * attaches a media controller and a maximize button, then binds the view model's VideoUrl to this
 * fragment's write-only VideoUrl property, whose setter loads and starts the video. OnStop clears
 * the full-screen flag and puts the activity back in fixed portrait.
 */
using Android.App;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.TextField;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Addresses;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Core.ViewModels.SignUp;
using TalsaTix.Fleet.Droid.Helpers;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using System;
using static Android.Views.View;
using static TalsaTix.Fleet.Droid.Helpers.CollapsedActionButtonHelper;

namespace TalsaTix.Fleet.Droid.Views
{
	[MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.dialog_frame, true)]
	public class PlayVideoFragment : BaseFragment<PlayVideoViewModel>
	{
		private VideoView _videoView;
		private MediaController _mediaControls;

		protected override int FragmentLayoutId
		{
			get
			{
				return Resource.Layout.play_video_fragment;
			}
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
			View view = base.OnCreateView(inflater, container, savedInstanceState);
			Activity.Window.SetFlags(Android.Views.WindowManagerFlags.Fullscreen, Android.Views.WindowManagerFlags.Fullscreen);
			Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.SensorPortrait;
			view.SystemUiVisibility = Android.Views.StatusBarVisibility.Hidden;
			_videoView = view.FindViewById<VideoView>(Resource.Id.videoView1);
			// Only the first view creation builds the controller; a recreated view is given the
			// existing instance.
			if (_mediaControls == null)
			{
				// creating an object of media controller class
				_mediaControls = new MediaController(Context);
			}
			_videoView.SetMediaController(_mediaControls);
			var maximizeButton = view.FindViewById<ImageView>(Resource.Id.maximize_btn);
			maximizeButton.Click += (sender, e) =>
			{
				// Any orientation other than Landscape switches to Landscape, and that includes
				// the SensorPortrait set above. So the first click goes to landscape and the next
				// one returns to Portrait.
				Activity.RequestedOrientation = Activity.RequestedOrientation == Android.Content.PM.ScreenOrientation.Landscape
				? Android.Content.PM.ScreenOrientation.Portrait
				: Android.Content.PM.ScreenOrientation.Landscape;

				Drawable enlargeIcon = Context.GetDrawable(Resource.Drawable.EvaIcons_size_bold);
				Drawable shrinkIcon = Context.GetDrawable(Resource.Drawable.mdi_fullscreen_exit);
				// The icon follows the orientation just chosen: Portrait shows the enlarge icon,
				// and landscape shows the exit-full-screen icon.
				Drawable drawItem = Activity.RequestedOrientation == Android.Content.PM.ScreenOrientation.Portrait
				   ? enlargeIcon
				   : shrinkIcon;

				maximizeButton.SetImageDrawable(drawItem);
			};
			// The binding is applied only after _videoView has been found, because the VideoUrl
			// setter uses it as soon as a value arrives.
			MvxFluentBindingDescriptionSet<PlayVideoFragment, PlayVideoViewModel> set = this.CreateBindingSet<PlayVideoFragment, PlayVideoViewModel>();
			set.Bind(this)
					.For("VideoUrl")
					.To(vm => vm.VideoUrl);

			set.Apply();

			return view;
        }

        public override void OnStop()
        {
            base.OnStop();
			Activity.Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen);
			// The orientation is reset to plain Portrait, not to whatever the activity had before
			// this fragment.
			Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
		}

		public string VideoUrl
		{
			set
			{
				// Every assignment parses the value and starts playback, so each new URL from the
				// view model restarts the player with that source.
				Android.Net.Uri uri = Android.Net.Uri.Parse(value);
				_videoView.SetVideoURI(uri);
				_videoView.Start();
			}
		}
	}
}
