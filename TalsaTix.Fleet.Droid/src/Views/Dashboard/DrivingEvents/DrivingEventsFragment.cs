/*
 * Hosts the driving-events dashboard as two widgets in one container, a main widget and a details
 * widget. Each is created in code from a child view model of the container view model, initialized
 * and added. The fragment then binds three of its own properties to flags on those child view
 * models. Each property setter switches which widget shows. Selecting a graph copies the chosen
 * event into the details view model, reloads it and slides the details in. Going back, or an
 * unsupported date, returns to the main widget.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents;
using TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents.Main;
using TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents.Details;
using MvvmCross.Binding.BindingContext;
using System;
using Xam.Animations;
using Xamarin.Essentials;

namespace TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents
{
    public class DrivingEventsFragment : BaseFragment<DrivingEventsContainerViewModel>
    {
        private View view;
        private LinearLayout container;
        private DrivingEventsWidget mainWidget;
        private DrivingEventDetailsWidget detailsWidget;
        /// <summary>
        /// The three backing fields hold the last bound values; each setter acts only when the
        /// value is true.
        /// </summary>
        private bool _isGraphSelected;
        private bool isBackSelected;
        private bool isSelectedDateNotSupported;
        
        protected override int FragmentLayoutId => Resource.Layout.fragment_driving_events;

        /// <summary>
        /// Setting false only stores the value; the way back is driven by IsBackSelected. The
        /// setter uses both widgets, so it must not run before FindViewElements has created them.
        /// </summary>
        public bool IsGraphSelected
        {
            get
            {
                return _isGraphSelected;
            }
            set
            {
                _isGraphSelected = value;
                if (_isGraphSelected)
                {
                    // The selection is copied before ResetWidget and the refresh, so the details
                    // load for the event and entity type just chosen in the main widget.
                    detailsWidget.ViewModel.EventId = mainWidget.ViewModel.EventId;
                    detailsWidget.ViewModel.EventName = mainWidget.ViewModel.EventName;
                    detailsWidget.ViewModel.SelectedEntityType = mainWidget.ViewModel.SelectedEntityType;
                    detailsWidget.ViewModel.ResetWidget();
                    detailsWidget.ViewModel.RefreshWidgetDataAsync(detailsWidget.ViewModel.SelectedEntityType);
                    // Both slides take 0.7 s and start together; neither call is awaited.
                    mainWidget.AnimateAsync(Animations.SlideRightOut(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.AnimateAsync(Animations.SlideLeftIn(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.Visibility = ViewStates.Visible;
                    mainWidget.Visibility = ViewStates.Gone;
                }
                
            }
        }

        public bool IsBackSelected
        {
            get
            {
                return isBackSelected;
            }
            set
            {
                isBackSelected = value;
                // Mirrors the selection transition with the reverse slides; the main view model is
                // not refreshed, so it keeps the data it showed before.
                if (isBackSelected)
                {
                    mainWidget.AnimateAsync(Animations.SlideRightIn(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.AnimateAsync(Animations.SlideLeftOut(TimeSpan.FromSeconds(0.7)));
                    detailsWidget.Visibility = ViewStates.Gone;
                    mainWidget.Visibility = ViewStates.Visible;
                }
            }
        }

        public bool IsSelectedDateNotSupported
        {
            get
            {
                return isSelectedDateNotSupported;
            }
            set
            {
                isSelectedDateNotSupported = value;
                // Switches back to the main widget with no slide, unlike IsBackSelected.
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
            // The widgets must exist before binding, because applying the binding set can run the
            // property setters that use them.
            FindViewElements();
            BindViewElements();
            return view;
        }

        private void FindViewElements()
        {
            container = view.FindViewById<LinearLayout>(Resource.Id.container);
            container.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());

            // Activity supplies the context; both widgets fill the container.
            mainWidget = new DrivingEventsWidget(Activity)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                ViewModel = ViewModel.MainWidget
            };
            // DataContext is set before InitializeGraph, whose last step creates the widget's
            // bindings against it.
            mainWidget.BindingContext.DataContext = ViewModel.MainWidget;
            mainWidget.InitializeGraph();
            // Runs on the view model only after the widget's views and bindings exist.
            ViewModel.MainWidget.SetupWidget();

            detailsWidget = new DrivingEventDetailsWidget(Activity)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent),
                ViewModel = ViewModel.DetailsWidget
            };
            detailsWidget.BindingContext.DataContext = ViewModel.DetailsWidget;
            detailsWidget.InitializeGraph();
            ViewModel.DetailsWidget.SetupWidget();
            // Must follow InitializeGraph, where the graph is created; only the details widget is
            // given a legend here.
            detailsWidget.SetupLegend();

            container.AddView(mainWidget);
            container.AddView(detailsWidget);
        }

        private void BindViewElements()
        {
            // The bindings use nested paths through the container view model, so changes raised by
            // the child view models drive the setters above.
            var set = CreateBindingSet<DrivingEventsFragment, DrivingEventsContainerViewModel>();
            set.Bind(this).For(v => v.IsGraphSelected).To(vm => vm.MainWidget.IsGraphSelected);
            set.Bind(this).For(v => v.IsBackSelected).To(vm => vm.DetailsWidget.IsBackSelected);
            set.Bind(this).For(v => v.IsSelectedDateNotSupported).To(vm => vm.DetailsWidget.IsSelectedDateNotSupported);
            set.Apply();
        }
    }
}
