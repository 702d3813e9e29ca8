/*
 * Shows a main average-trip-distance chart and a details chart in one container and switches
 * between them by sliding one out and the other in. OnCreateView builds both widgets first and
 * then binds three flags from the container view model to this fragment's properties. Each
 * property's setter acts only when the value becomes true, so setting a flag to false just stores
 * it. Opening the details view first copies the chosen event and its day range from the main
 * widget's view model into the details one, then resets and refreshes it.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Main;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Details;
using TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance.Main;
using TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance.Details;
using TalsaTix.Fleet.Core.Styles;
using MvvmCross.Binding.BindingContext;
using Xam.Animations;
using System;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance
{
    public class AverageTripDistanceFragment : BaseFragment<AverageTripDistanceContainerViewModel>
    {
        private View view;
        private AverageTripDistanceWidget mainWidget;
        private AverageTripDistanceDetailsWidget detailsWidget;
        protected override int FragmentLayoutId { get => Resource.Layout.dashboard_average_trip_distance; }

        /// <summary>
        /// Set through the binding to MainWidget.IsGraphSelected; the graph's selection listener
        /// sets that flag true and then false for each tap.
        /// </summary>
        bool isGraphSelected;
        public bool IsGraphSelected
        {
            get { return isGraphSelected; }
            set
            {
                isGraphSelected = value;
                if (isGraphSelected)
                {
                    // The selection is copied before ResetWidget and the refresh, so the refresh
                    // runs with the chosen event, entity type and day range.
                    detailsWidget.ViewModel.EventId = mainWidget.ViewModel.EventId;
                    detailsWidget.ViewModel.EventName = mainWidget.ViewModel.EventName;
                    detailsWidget.ViewModel.SelectedEntityType = mainWidget.ViewModel.SelectedEntityType;
                    detailsWidget.ViewModel.DayStart = mainWidget.ViewModel.DayStart;
                    detailsWidget.ViewModel.DayEnd = mainWidget.ViewModel.DayEnd;
                    detailsWidget.ViewModel.ResetWidget();
                    // This call is not awaited, so the slide animations start while the data is
                    // still loading.
                    detailsWidget.ViewModel.RefreshWidgetDataAsync(detailsWidget.ViewModel.SelectedEntityType);
                    AnimationExtensions.AnimateAsync(mainWidget, Animations.SlideRightOut(TimeSpan.FromSeconds(0.7)));
                    AnimationExtensions.AnimateAsync(detailsWidget, Animations.SlideLeftIn(TimeSpan.FromSeconds(0.7)));
                    // Visibility changes at once, right after both animations start, without
                    // waiting for them to finish.
                    detailsWidget.Visibility = ViewStates.Visible;
                    mainWidget.Visibility = ViewStates.Gone;
                }
            }
        }

        /// <summary>
        /// Set through the binding to DetailsWidget.IsBackSelected; this undoes the graph selection
        /// with the mirror-image slides.
        /// </summary>
        bool isBackSelected;
        public bool IsBackSelected
        {
            get { return isBackSelected; }
            set
            {
                isBackSelected = value;
                if (isBackSelected)
                {
                    AnimationExtensions.AnimateAsync(mainWidget, Animations.SlideRightIn(TimeSpan.FromSeconds(0.7)));
                    AnimationExtensions.AnimateAsync(detailsWidget, Animations.SlideLeftOut(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.Visibility = ViewStates.Gone;
                    mainWidget.Visibility = ViewStates.Visible;
                }
            }
        }

        /// <summary>
        /// Returns to the main widget without any animation and leaves the details view model's
        /// values as they are.
        /// </summary>
        bool isSelectedDateNotSupported;
        public bool IsSelectedDateNotSupported
        {
            get { return isSelectedDateNotSupported; }
            set
            {
                isSelectedDateNotSupported = value;
                if (isSelectedDateNotSupported)
                {
                    detailsWidget.Visibility = ViewStates.Gone;
                    mainWidget.Visibility = ViewStates.Visible;
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            CanBindTitle = false;
            view = base.OnCreateView(inflater, container, savedInstanceState);
            // The widgets must exist before BindViewElements, because applying the bindings can
            // call the setters above, and those use both widgets.
            FindViewElements();
            BindViewElements();
            return view;
        }

        void FindViewElements()
        {
            var container = view.FindViewById<LinearLayout>(Resource.Id.fragment_dashboard_avg_trip_distance_container);
            container.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());
            container.SetVerticalGravity(GravityFlags.Center);

            // Both widgets fill the container, so the Visibility settings in the setters decide
            // which one is seen.
            mainWidget = new AverageTripDistanceWidget(Activity)
            {
                ViewModel = ViewModel.MainWidget,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            // The binding context gets the same child view model as the ViewModel property, so
            // bindings inside the widget see the same data.
            mainWidget.BindingContext.DataContext = ViewModel.MainWidget;
            mainWidget.InitializeGraph();
            ViewModel.MainWidget.SetupWidget();
            detailsWidget = new AverageTripDistanceDetailsWidget(Activity)
            {
                ViewModel = ViewModel.DetailsWidget,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            detailsWidget.BindingContext.DataContext = ViewModel.DetailsWidget;
            detailsWidget.InitializeGraph();
            detailsWidget.SetupLegend();
            ViewModel.DetailsWidget.SetupWidget();
            // The main widget is added first and the details widget second; the setters only ever
            // show one of them.
            container.AddView(mainWidget);
            container.AddView(detailsWidget);
        }

        void BindViewElements()
        {
            var set = this.CreateBindingSet<AverageTripDistanceFragment, AverageTripDistanceContainerViewModel>();
            set.Bind(this)
                .For(i => i.IsGraphSelected)
                .To(i => i.MainWidget.IsGraphSelected);
            set.Bind(this)
                .For(i => i.IsBackSelected)
                .To(i => i.DetailsWidget.IsBackSelected);
            set.Bind(this)
                .For(i => i.IsSelectedDateNotSupported)
                .To(i => i.DetailsWidget.IsSelectedDateNotSupported);
            set.Apply();
        }
    }
}
