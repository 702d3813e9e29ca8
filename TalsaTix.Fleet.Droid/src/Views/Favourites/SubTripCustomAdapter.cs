/*
 * Binds sub-trip rows, showing a date header for header entries. For trip rows it enables taps on
 * the start, end and event chevron only where the model has the data behind them. Rows with a
 * known address at both ends and a positive distance get the footsteps image and a ripple on the
 * start row; other rows stay flat.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Language;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using System;

namespace TalsaTix.Fleet.Droid.Views.Favourites
{
   public class SubTripCustomAdapter : MvxAdapter
    {
        private int _groupHeaderTemplateId;


        public SubTripCustomAdapter(Context context, IMvxAndroidBindingContext bindingContext, SubTripsViewModel vm) : base(context, bindingContext)
        {
            _groupHeaderTemplateId = Resource.Layout.list_subtrip_item_header;
        }

        public override int GetItemViewType(int position)
        {
            return 1;
        }

        public override int ViewTypeCount => 1;

        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            // Every row is expected to be a SubTripViewModel; the header test reads TripId before
            // any null check.
            var model = dataContext as SubTripViewModel;

            model.IsDriver = model.IsDriver;
            model.MovementStatus = model.MovementStatus;

            // A row whose TripId equals SubTripViewModel.HeaderId is a date header, not a trip.
            var resourceId = model.TripId == SubTripViewModel.HeaderId ? Resource.Layout.list_subtrip_item_header : Resource.Layout.list_subtrip_item;
            var view = base.GetBindableView(convertView, dataContext, parent, resourceId);

            if (model.TripId == SubTripViewModel.HeaderId)
            {
                var headerText = view.FindViewById<TextView>(Resource.Id.list_subtrip_item_header_text);
                // A timestamp that does not parse leaves DateTime.MinValue, which is then
                // formatted as the header text; names of day and month follow the current culture.
                DateTime.TryParse(model.StartTimeStampIsoDTStr, out DateTime startTimeStamp);
                headerText.Text = startTimeStamp.ToString("ddd, dd MMMM yyyy");
                return view;
            }

            var subTripStartLocation = view.FindViewById<LinearLayout>(Resource.Id.subtrip_item_startLocation);
            var footStepImg = view.FindViewById<ImageView>(Resource.Id.subtrip_foot_steps_image);
            var startLocation = view.FindViewById<LinearLayout>(Resource.Id.subtrip_startLocation);
            var endLocation = view.FindViewById<LinearLayout>(Resource.Id.subtrip_endLocation);
            var viewChevron = view.FindViewById<LinearLayout>(Resource.Id.subtrip_viewChevron);

            // A row whose distance does not parse counts as having none.
            var hasDistance = float.TryParse(model.Distance, out float dist) && dist > 0;

            // A full trip needs a known start address, a known end address and a positive
            // distance; only then is the start row clickable with a ripple.
            if (model != null && model.StartAddress != LanguageResolver.NoAddress && model.EndAddress != LanguageResolver.NoAddress && hasDistance)
            {
                footStepImg.Visibility = ViewStates.Visible;

                subTripStartLocation.Clickable = true;
                subTripStartLocation.SetBackgroundResource(Resource.Drawable.list_ripple_ts);

                startLocation.Clickable = true;
                endLocation.Clickable = true;
            }
            else
            {
                // A partial row hides the footsteps and keeps a flat background on the start row.
                footStepImg.Visibility = ViewStates.Gone;

                subTripStartLocation.Clickable = false;
                subTripStartLocation.SetBackgroundColor(Color.ParseColor("#FCFCFC"));

                startLocation.Clickable = false;
                endLocation.Clickable = false;

                // Each end stays tappable on its own when its address is known, even though the
                // trip as a whole is not.
                if (model != null && model.StartAddress != LanguageResolver.NoAddress)
                {
                    startLocation.Clickable = true;
                }
                if (model != null && model.EndAddress != LanguageResolver.NoAddress)
                {
                    endLocation.Clickable = true;
                }
            }

            // The chevron is tappable with a ripple only when the trip has at least one event;
            // otherwise it stays flat.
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
            
            return view;
        }
    }
}
