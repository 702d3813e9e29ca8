/*
 * Builds a list row for a trip header and ties a tap on its header layout to TripHeaderCommand on
 * the row's TripHeaderViewModel.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Droid.Extensions;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;
using MvvmCross.Platforms.Android.Binding.Views;

namespace TalsaTix.Fleet.Droid.Views.Favourites
{
    internal class TripHeaderViewHolder : MvxListItemView
    {
        private readonly Context _context;

        public TripHeaderViewHolder(Context context, IMvxLayoutInflaterHolder layoutInflaterHolder, object dataContext, ViewGroup parent, int templateId)
            : base(context, layoutInflaterHolder, dataContext, parent, templateId)
        {
            _context = context;
            var header = Content.FindViewById<LinearLayout>(Resource.Id.btnTripNonEditable);

            // The binding set is built only once the row's data context is available.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<TripHeaderViewHolder, TripHeaderViewModel>();

                // The click goes through the BindHapticClick binding target rather than a plain
                // click.
                set.Bind(header)
                    .For(v => v.BindHapticClick())
                    .To(vm => vm.TripHeaderCommand);

                set.Apply();
            });
        }
    }
}
