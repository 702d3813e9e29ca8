/*
 * Shows an average trip duration dashboard as two widgets, a main graph and a details graph, and
 * swaps between them with slide animations. OnCreateView inflates the layout, builds both widgets
 * from the container view model's MainWidget and DetailsWidget, and adds them to one layout. It
 * then binds three fragment properties to flags on those child view models. Each setter acts only
 * when the value becomes true; a false value is stored and nothing else happens.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration;
using TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration.Details;
using TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration.Main;
using MvvmCross.Binding.BindingContext;
using Xam.Animations;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration
{
    public class AverageTripDurationFragment : BaseFragment<AverageTripDurationContainerViewModel>
    {
        View view;

        AverageTripDurationWidget mainWidget;
        AverageTripDurationDetailsWidget detailsWidget;

        bool isGraphSelected;
        public bool IsGraphSelected
        {
            get => isGraphSelected;
            set
            {
                isGraphSelected = value;
                // On selection, the details view model gets the main widget's event, entity type
                // and day range, so it shows the same selection. It is then reset and starts a
                // refresh that is not awaited, so the swap goes ahead while data loads.
                if (isGraphSelected)
                {
                    detailsWidget.ViewModel.EventId = mainWidget.ViewModel.EventId;
                    detailsWidget.ViewModel.EventName = mainWidget.ViewModel.EventName;
                    detailsWidget.ViewModel.SelectedEntityType = mainWidget.ViewModel.SelectedEntityType;
                    detailsWidget.ViewModel.DayStart = mainWidget.ViewModel.DayStart;
                    detailsWidget.ViewModel.DayEnd = mainWidget.ViewModel.DayEnd;
                    detailsWidget.ViewModel.ResetWidget();
                    detailsWidget.ViewModel.RefreshWidgetDataAsync(detailsWidget.ViewModel.SelectedEntityType);
                    mainWidget.AnimateAsync(Animations.SlideRightOut(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.AnimateAsync(Animations.SlideLeftIn(TimeSpan.FromSeconds(0.7)));
                    // Both widgets fill the layout, so visibility decides which one is shown once
                    // the 0.7 second slides start.
                    detailsWidget.Visibility = ViewStates.Visible;
                    mainWidget.Visibility = ViewStates.Gone;
                }
            }
        }

        bool isBackSelected;
        public bool IsBackSelected
        {
            get => isBackSelected;
            set
            {
                isBackSelected = value;
                // Mirrors the graph path in reverse, but copies nothing back, so the main widget
                // keeps its own selection.
                if (isBackSelected)
                {
                    mainWidget.AnimateAsync(Animations.SlideRightIn(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.AnimateAsync(Animations.SlideLeftOut(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.Visibility = ViewStates.Gone;
                    mainWidget.Visibility = ViewStates.Visible;
                }
            }
        }

        bool isSelectedDateNotSupported;
        public bool IsSelectedDateNotSupported
		{
			get {return isSelectedDateNotSupported; }
			set 
			{
                isSelectedDateNotSupported = value;
				// Returns to the main widget at once, with no animation, and the details view
				// model is not reset.
				if (isSelectedDateNotSupported)
				{
					detailsWidget.Visibility = ViewStates.Gone;
					mainWidget.Visibility = ViewStates.Visible;
                }
			}
		}
		protected override int FragmentLayoutId => Resource.Layout.fragment_average_trip_duration_container;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            CanBindTitle = false;

            view = base.OnCreateView(inflater, container, savedInstanceState);

            // FindViewElements must run before BindViewElements, because applying the bindings can
            // call the setters, and they use both widget fields.
            FindViewElements();
            BindViewElements();

            return view;
        }

        void FindViewElements()
        {
            var widgetLayout = view.FindViewById<LinearLayout>(Resource.Id.LayoutMain);
            widgetLayout.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());
            widgetLayout.SetVerticalGravity(GravityFlags.CenterVertical);

            // Each widget gets its view model both as a property and as its binding data context.
            // Its graph is initialized before the view model's SetupWidget runs.
            mainWidget = new AverageTripDurationWidget(Activity) {
                LayoutParameters = new ViewGroup.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent),
                ViewModel = ViewModel.MainWidget
            };
            mainWidget.BindingContext.DataContext = ViewModel.MainWidget;
            mainWidget.InitializeGraph();
            ViewModel.MainWidget.SetupWidget();

            detailsWidget = new AverageTripDurationDetailsWidget(Activity) {
                LayoutParameters = new ViewGroup.LayoutParams(
                                    ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.MatchParent),
                ViewModel = ViewModel.DetailsWidget
            };
            detailsWidget.BindingContext.DataContext = ViewModel.DetailsWidget;
            detailsWidget.InitializeGraph();
            detailsWidget.SetupLegend();
            ViewModel.DetailsWidget.SetupWidget();

            // Main is added first, then details, in the same vertical layout; neither is hidden
            // here.
            widgetLayout.AddView(mainWidget);
            widgetLayout.AddView(detailsWidget);
        }

        void BindViewElements()
        {
            var set = this.CreateBindingSet<AverageTripDurationFragment, AverageTripDurationContainerViewModel>();

            // Each child view model flag drives one fragment setter, and the setters handle the
            // animations and visibility.
            set.Bind(this).For(v => v.IsGraphSelected).To(vm => vm.MainWidget.IsGraphSelected);
            set.Bind(this).For(v => v.IsBackSelected).To(vm => vm.DetailsWidget.IsBackSelected);
            set.Bind(this).For(v => v.IsSelectedDateNotSupported).To(vm => vm.DetailsWidget.IsSelectedDateNotSupported);

            set.Apply();
        }
    }
}
