/*
 * Shows one trip as a list item: the constructor looks up the child views of the inflated template
 * and, inside DelayBind, binds them to a TripViewModel through one binding set. Text views take
 * display strings, sections get visibility flags and tappable rows get haptic-click commands. Fuel
 * styling is not bound directly to a view. The set writes the view model's ExceedsTargetedFuel
 * into this class's own property, whose setter picks the icon and text colour.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Droid.Extensions;
using Object = Java.Lang.Object;
using View = Android.Views.View;

namespace TalsaTix.Fleet.Droid.Views.Favourites
{
	/// <summary>
	/// The MvxListItemView base constructor inflates templateId into Content, so Content can be
	/// searched as soon as base(...) returns.
	/// </summary>
	internal class TripViewHolder : MvxListItemView
	{
		/// <summary>
		/// Kept only so the ExceedsTargetedFuel setter can resolve colour resources.
		/// </summary>
		private readonly Context _context;

		/// <summary>
		/// Starts false, but nothing is restyled until a binding first writes the property.
		/// </summary>
		private bool _exceedsTargetedFuel = false;
		
		public TripViewHolder(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId) : base(context, layoutInflaterHolder, dataContext, parent, templateId)
		{
			// The view lookups below are local variables, so after the constructor they exist only
			// inside the DelayBind closure.
			_context = context;
			var tripStart = Content.FindViewById<LinearLayout>(Resource.Id.trip_start);
			var tripStartTime = Content.FindViewById<TextView>(Resource.Id.trip_start_time);
			var tripStartTimeLabel = Content.FindViewById<TextView>(Resource.Id.trip_start_time_label);
			var tripStartAddress = Content.FindViewById<TextView>(Resource.Id.trip_start_address);
			var tripEnd = Content.FindViewById<LinearLayout>(Resource.Id.trip_end);
			var tripEndTime = Content.FindViewById<TextView>(Resource.Id.trip_end_time);
			var tripEndTimeLabel = Content.FindViewById<TextView>(Resource.Id.trip_end_time_label);
			var tripEndAddress = Content.FindViewById<TextView>(Resource.Id.trip_end_address);
			var tripDetails = Content.FindViewById<LinearLayout>(Resource.Id.trip_details);
			var subTrips = Content.FindViewById<LinearLayout>(Resource.Id.subTrips);
			var subTripsCount = Content.FindViewById<TextView>(Resource.Id.subTripsCount);
			var tripEvents = Content.FindViewById<LinearLayout>(Resource.Id.trip_events);
			var tripEventsCount = Content.FindViewById<TextView>(Resource.Id.tripEventsCount);
			var distance = Content.FindViewById<TextView>(Resource.Id.trip_distance);
			var duration = Content.FindViewById<TextView>(Resource.Id.trip_duration);
			var maxspeed = Content.FindViewById<TextView>(Resource.Id.trip_max_speed);
			var odometer = Content.FindViewById<TextView>(Resource.Id.trip_odometer);
			var fuelSection = Content.FindViewById<LinearLayout>(Resource.Id.fuel_section);
			var tankIcon = Content.FindViewById<ImageView>(Resource.Id.tank_icon);
			var fuelConsumptionTextView = Content.FindViewById<TextView>(Resource.Id.fuel_consumption_text);
			var associatedDriverName = Content.FindViewById<TextView>(Resource.Id.associated_driver_name);

			var tripClassificationSection = Content.FindViewById<LinearLayout>(Resource.Id.trip_classification_section);
			var tripClassificationName = Content.FindViewById<TextView>(Resource.Id.trip_classification_section_name);
			// This is the only lookup guarded against a missing view; the colour is fixed here
			// rather than bound.
			tripClassificationName?.SetTextColor(Colors.TalsaTixGreen);
			var editTrip = Content.FindViewById<ImageView>(Resource.Id.edit_trip);

			// DelayBind holds the bindings until the binding context is ready, so every view-model
			// path below resolves against a real TripViewModel.
			this.DelayBind(() =>
			{
				var set = this.CreateBindingSet<TripViewHolder, TripViewModel>();

				set.Bind(tripStart)
					.For(v => v.BindHapticClick())
					.To(vm => vm.ShowStartCommand);

				set.Bind(tripStartTime)
					.For(v => v.Text)
					.To(vm => vm.TripStartTime);

				set.Bind(tripStartTimeLabel)
					.For(v => v.Text)
					.To(vm => vm.TripStartTimeLabel);

				set.Bind(tripStartAddress)
					.For(v => v.Text)
					.To(vm => vm.StartAddress);

				set.Bind(tripEnd)
				.For(v => v.BindHapticClick())
				.To(vm => vm.ShowEndCommand);

				set.Bind(tripEndTime)
					.For(v => v.Text)
					.To(vm => vm.TripEndTime);

				set.Bind(tripEndTimeLabel)
					.For(v => v.Text)
					.To(vm => vm.TripEndTimeLabel);

				set.Bind(tripEndAddress)
					.For(v => v.Text)
					.To(vm => vm.EndAddress);

				set.Bind(tripDetails)
					.For(v => v.BindHapticClick())
					.To(vm => vm.ShowDetailsCommand);

				set.Bind(subTrips)
					.For(v => v.BindHapticClick())
					.To(vm => vm.ShowSubTripsCommand);

				set.Bind(subTripsCount)
					.For(v => v.Text)
					.To(vm => vm.DisplayNumberOfSubtrips);

				set.Bind(tripEvents)
					.For(v => v.BindHapticClick())
					.To(vm => vm.ShowEventsCommand);

				set.Bind(tripEventsCount)
					.For(v => v.Text)
					.To(vm => vm.DisplayNumberOfEvents);

				set.Bind(distance)
					.For(v => v.Text)
					.To(vm => vm.DisplayDistance);

				set.Bind(duration)
					.For(v => v.Text)
					.To(vm => vm.Duration);

				set.Bind(maxspeed)
					.For(v => v.Text)
					.To(vm => vm.DisplayMaxSpeed);

				set.Bind(odometer)
					.For(v => v.Text)
					.To(vm => vm.DisplayOdometer);

				// The inverter shows the fuel section only when SharedContext.IsLight is false:
				// IsLight true hides it, false shows it.
				set.Bind(fuelSection)
					.For(v => v.BindVisible())
					.To(vm => vm.SharedContext.IsLight)
					.WithConversion(new InvertedBooleanValueConverter());

				// The icon and the fuel text (next two bindings) share one source, so they are
				// shown or hidden together.
				set.Bind(tankIcon)
					.For(v => v.BindVisible())
					.To(vm => vm.DisplayFuelConsumption);

				set.Bind(fuelConsumptionTextView)
					.For(v => v.Text)
					.To(vm => vm.DisplayFuelConsumption);

				set.Bind(fuelConsumptionTextView)
					.For(v => v.BindVisible())
					.To(vm => vm.DisplayFuelConsumption);

                // Binds to this view's own property rather than to a widget, so each change in the
                // view model goes through the setter below and restyles the fuel views.
                set.Bind(this)
                    .For(v => v.ExceedsTargetedFuel)
                    .To(vm => vm.ExceedsTargetedFuel);

				set.Bind(associatedDriverName)
					.For(v => v.Text)
					.To(vm => vm.AssociatedName);

				// Read permission controls the whole classification section. Edit permission,
				// bound further down, controls only the edit icon.
				set.Bind(tripClassificationSection)
					.For(v => v.BindVisible())
					.To(vm => vm.HasReadPermission);

				// A chained path: the text follows both replacement of Classification and changes
				// to its Name.
				set.Bind(tripClassificationName)
					.For(v => v.Text)
					.To(vm => vm.Classification.Name);

				// The classification name and the edit icon both run EditTripCommand, so either
				// one starts an edit.
				set.Bind(tripClassificationName)
					.For(v => v.BindHapticClick())
					.To(vm => vm.EditTripCommand);

				set.Bind(editTrip)
					.For(v => v.BindHapticClick())
					.To(vm => vm.EditTripCommand);

				set.Bind(editTrip)
					.For(v => v.BindVisible())
					.To(vm => vm.HasEditPermission);
				
				// None of the bindings in the set take effect until Apply is called.
				set.Apply();
			});
        }

		public bool ExceedsTargetedFuel
		{
			get
			{
				return _exceedsTargetedFuel;
			}
			set
			{
				_exceedsTargetedFuel = value;
                // Found again on every set because the constructor does not keep these views in
                // fields.
                var tankIcon = Content.FindViewById<ImageView>(Resource.Id.tank_icon);
                var fuelConsumptionTextView = Content.FindViewById<TextView>(Resource.Id.fuel_consumption_text);

                // True gives a red tank icon and red text; false restores the gray icon and black
                // text. Each branch sets both views, so neither keeps the old state.
                if (_exceedsTargetedFuel)
                {
                    tankIcon.SetImageResource(Resource.Drawable.tank_icon_red);
                    // ContextCompat.GetColor returns a packed ARGB int, which is wrapped in Color
                    // for SetTextColor.
                    fuelConsumptionTextView.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.talsatix_red)));
                }
                else
                {
                    tankIcon.SetImageResource(Resource.Drawable.tank_icon_gray);
                    fuelConsumptionTextView.SetTextColor(new Color(ContextCompat.GetColor(_context, Resource.Color.black)));
                }
			}
		}
	}
}
