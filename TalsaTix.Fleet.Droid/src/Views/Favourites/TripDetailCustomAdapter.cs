/*
 * Binds the rows of a trip detail list, where each item is a date header, a trip, a trip event, a
 * cost or a fuel purchase entry. GetItemViewType sorts items by reading the fragment's Trips list,
 * while GetBindableView chooses the layout from the bound item's own type. When the base adapter
 * has to build a new view, CreateBindableView supplies dedicated holders for trip and header rows.
 * Trip rows copy the image and movement status from the fragment's favourite, enable tap targets
 * from known positions, distance and event count, and clear the view model's loading flag.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Fuel;
using TalsaTix.Fleet.Core.ViewModels.Favourites.Transactions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;

namespace TalsaTix.Fleet.Droid.Views.Favourites
{
    /// <summary>
    /// Draws trip detail rows of five kinds, with one view type for each kind so that recycled
    /// views match their layout.
    /// </summary>
    public class TripDetailCustomAdapter : MvxAdapter
    {
        /// <summary>
        /// The owning fragment, whose view model supplies both the item list used for view types
        /// and the favourite copied into trip rows.
        /// </summary>
        private FavouriteDetailFragment _favView;

        public TripDetailCustomAdapter(Context context, IMvxAndroidBindingContext bindingContext, FavouriteDetailFragment favView) : base(context, bindingContext)
        {
            _favView = favView;
        }

        /// <summary>
        /// Each item kind maps to one of the values 0 to 4, matching ViewTypeCount, so a recycled
        /// view is only offered for an item of the same kind.
        /// </summary>
        public override int GetItemViewType(int position)
        {
          // Reads from the fragment's Trips list directly, so it has to match the adapter's items
          // position by position.
          ITripDataModel item =  _favView.ViewModel.Trips[position];

            if (item is TripHeaderViewModel)
                return 0;

            if (item is TripViewModel)
                return 1;

            if (item is TripEventViewModel)
                return 2;

            if (item is CostViewModel)
                return 3;

            if (item is FuelPurchaseItemViewModel)
                return 4;

            // Unknown item types share the trip row view type.
            return 1;

        }

        /// <summary>
        /// Must stay equal to the number of distinct values GetItemViewType returns, because
        /// Android expects every view type to lie below this count.
        /// </summary>
        public override int ViewTypeCount => 5;

        /// <summary>
        /// The templateId passed in is not used here; each known item type names its layout
        /// explicitly, and the view type chosen earlier keeps recycled views on the same layout.
        /// </summary>
        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            View view = null;

            if (dataContext is TripHeaderViewModel)
            {
                view = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.list_trip_item_header);

                var model = dataContext as TripHeaderViewModel;

                var headerText = view.FindViewById<TextView>(Resource.Id.list_trip_header_text);
                // When parsing fails the date becomes DateTime.MinValue and that date is
                // displayed.
                DateTime.TryParse(model.StartTimeIsoDTStr, out DateTime startTimeStamp);
                headerText.Text = startTimeStamp.ToString("ddd, dd MMMM yyyy");
            }
            else if (dataContext is TripViewModel)
            {
                // model cannot be null in this branch, since it is entered only when dataContext
                // is a TripViewModel, so the later null checks always pass.
                view = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.list_trip_item);
                var model = dataContext as TripViewModel;
                // Each trip takes its image and movement status from the favourite being viewed.
                model.ImageUrl = _favView.ViewModel.Favourite.ImageUrl;
                model.MovementStatus = _favView.ViewModel.Favourite.MovementStatus;

                var tripItemStartLocation = view.FindViewById<LinearLayout>(Resource.Id.trip_item_startLocation);
                var footStepImg = view.FindViewById<ImageView>(Resource.Id.trip_foot_steps_image);
                var chevImg = view.FindViewById<ImageView>(Resource.Id.trip_item_chevron);
                // The chevron icon is set again on every bind, so a recycled view that last showed
                // a driver trip does not keep the driver chevron.
                chevImg.SetImageResource(model.IsDriver ? Resource.Mipmap.driver_chev : Resource.Mipmap.chevron);
                var startLocation = view.FindViewById<LinearLayout>(Resource.Id.trip_startLocation);
                var endLocation = view.FindViewById<LinearLayout>(Resource.Id.trip_endLocation);
                var viewStaticMap = view.FindViewById<LinearLayout>(Resource.Id.trip_viewStaticMap);
                var viewStaticMapBottomLine = view.FindViewById<View>(Resource.Id.trip_tripstat_tileview_trip_stats_bottom_line);
                var staticMapLayoutParams = viewStaticMap.LayoutParameters;
                var viewChevron = view.FindViewById<LinearLayout>(Resource.Id.trip_viewChevron);
                var overSpeed = view.FindViewById<TextView>(Resource.Id.trip_stats_maxSpeed_over);

                // A row whose distance does not parse counts as having none.
                var hasDistance = float.TryParse(model.Distance, out float dist) && dist > 0;

                // For example, Distance "12.5" with both positions known shows the foot steps and
                // makes the whole start row tappable, while Distance "0" or "n/a" takes the else
                // branch.
                if (model != null && model.HasStartPosition && model.HasEndPosition && hasDistance)
                {
                    footStepImg.Visibility = ViewStates.Visible;

                    tripItemStartLocation.Clickable = true;
                    tripItemStartLocation.SetBackgroundResource(Resource.Drawable.list_ripple_ts);

                    startLocation.Clickable = true;
                    endLocation.Clickable = true;
                }
                else
                {
                    footStepImg.Visibility = ViewStates.Gone;

                    tripItemStartLocation.Clickable = false;
                    tripItemStartLocation.SetBackgroundColor(Color.ParseColor("#FCFCFC"));

                    startLocation.Clickable = false;
                    endLocation.Clickable = false;

                    // Without a full route, each end whose position is known is still made
                    // tappable by itself.
                    if (model != null && model.HasStartPosition)
                    {
                        startLocation.Clickable = true;
                    }
                    if (model != null && model.HasEndPosition)
                    {
                        endLocation.Clickable = true;
                    }
                }

                // With at most one sub-trip the static map block collapses to height 0 and the
                // weight sum drops from 0.99 to 0.66.
                if (model != null && (model.NumberOfSubTrips <= 1 || (model.NumberOfSubTrips == 1 && !hasDistance && model.MaxSpeed == "0")))
                {
                    viewStaticMap.Visibility = ViewStates.Gone;
                    viewStaticMapBottomLine.Visibility = ViewStates.Gone;
                    viewStaticMap.WeightSum = 0.66f;
                    staticMapLayoutParams.Height = 0;
                }
                else
                {
                    // For example, a trip with 3 sub-trips keeps the map at full height with
                    // weight sum 0.99, while 0 or 1 sub-trips hide both the map and its bottom
                    // line.
                    staticMapLayoutParams.Height = ViewGroup.LayoutParams.MatchParent;
                    viewStaticMap.Visibility = ViewStates.Visible;
                    viewStaticMapBottomLine.Visibility = ViewStates.Visible;
                    viewStaticMap.WeightSum = 0.99f;
                }

                // The layout params are assigned back so that the height change takes effect.
                viewStaticMap.LayoutParameters = staticMapLayoutParams;

                // The chevron area is tappable only when the trip has at least one event;
                // otherwise it gets the flat #FCFCFC background instead of the ripple.
                if (model != null && model.NumberOfEvents > 0)
                {
                    viewChevron.Clickable = true;
                    viewChevron.SetBackgroundResource(Resource.Drawable.list_ripple_ts);
                }
                else
                {
                    viewChevron.Clickable = false;
                    viewChevron.SetBackgroundColor(Color.ParseColor("#FCFCFC"));
                }

                // Loading ends once any trip row has been bound.
                _favView.ViewModel.IsLoading = false;

            }
            else if (dataContext is TripEventViewModel)
                view = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.list_trip_event_item);
            else if (dataContext is CostViewModel)
                view = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.list_cost_item);
            else if (dataContext is FuelPurchaseItemViewModel)
                view = base.GetBindableView(convertView, dataContext, parent, Resource.Layout.list_fuel_item);

            return view;
        }

        /// <summary>
        /// Trip and header rows use their own holder classes; other types use the default.
        /// </summary>
        protected override IMvxListItemView CreateBindableView(object dataContext, ViewGroup parent, int templateId)
        {
            // The holder is chosen by the type of the item being bound; every other type,
            // including events, costs and fuel entries, gets the base adapter's default view.
            if (dataContext is TripViewModel)
                return new TripViewHolder(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);
            if (dataContext is TripHeaderViewModel)
                return new TripHeaderViewHolder(Context, BindingContext.LayoutInflaterHolder, dataContext, parent, templateId);

            return base.CreateBindableView(dataContext, parent, templateId);
        }

    }
}
