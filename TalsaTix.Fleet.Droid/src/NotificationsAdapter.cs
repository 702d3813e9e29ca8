/*
 * Binds notification rows in a RecyclerView and loads each notification's event data in the
 * background. A row's view type is its own position, so each position gets its own holder, and the
 * layout and click handling come from the item at that position. Notifications get the read/unread
 * layout and a click handler; any other item gets the loading layout and no handler. Binding
 * records the last bound position. A data-set change then fetches events for that position and the
 * seven before it, while a single bind fetches only when the list is not scrolling.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using FFImageLoading.Cross;
using TalsaTix.Fleet.Core.ViewModels.Notifications;
using TalsaTix.Fleet.Droid.Views.Favourites;
using TalsaTix.Fleet.Droid.Views.Notifications;
using TalsaTix.Fleet.Utilities.Resources;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading.Tasks;

namespace TalsaTix.Fleet.Droid
{
    public class NotificationsAdapter : MvxRecyclerAdapter
    {
        /// <summary>
        /// Builds the holder from the inflated view and its own binding context.
        /// </summary>
        readonly Func<View, IMvxAndroidBindingContext, MvxRecyclerViewHolder> viewHolderFactory;

        /// <summary>
        /// Position of the most recent bind; it is the starting point for the prefetch in
        /// NotifyDataSetChanged.
        /// </summary>
        int lastPosition;
        private IScrolling _scrolling;

        public NotificationsAdapter(IMvxAndroidBindingContext bindingContext, IScrolling scrolling, Func<View, IMvxAndroidBindingContext, MvxRecyclerViewHolder> viewHolderFactory) : base(bindingContext)
        {
            _scrolling = scrolling;
            this.viewHolderFactory = viewHolderFactory;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override int GetItemViewType(int position)
        {

            // Using the position as view type lets InflateViewForHolder and OnCreateViewHolder
            // look up the item with GetItem(viewType).
            return position;
        }

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            var model = GetItem(viewType) as NotificationViewModel;

      // A row that is not a NotificationViewModel, e.g. a loading entry, gets item_loading.
      var  layoutId = model != null ? Resource.Layout.list_notification_item_read_unread : Resource.Layout.item_loading;

            return LayoutInflater.From(parent.Context).Inflate(layoutId, parent, false);
        }


        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var model = GetItem(viewType) as NotificationViewModel;

            // Each holder gets a fresh binding context sharing the adapter's layout inflater
            // holder.
            var binding = new MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContext(parent.Context, this.BindingContext.LayoutInflaterHolder);
            var itemView = InflateViewForHolder(parent, viewType, binding);
            var viewHolderInstance = viewHolderFactory(itemView, binding);


            // Only notification rows react to taps; loading rows get no click handler.
            if(model!=null)               
                viewHolderInstance.Click += ViewHolderInstance_Click;

            return viewHolderInstance;
        }

        private void ViewHolderInstance_Click(object sender, EventArgs e)
        {
            // The command receives the clicked row's notification.
            base.ItemClick.Execute(((MvxRecyclerViewHolder)sender).DataContext);
        }

        public override void NotifyDataSetChanged(NotifyCollectionChangedEventArgs e)
        {
            base.NotifyDataSetChanged(e);
            // Fetches run on a background task, which blocks until every fetch in the batch
            // completes. With lastPosition 10 the loop visits 10 down to 3, eight positions in
            // all.
            Task.Factory.StartNew(() =>
            {
                var tasks = new List<Task>();
                for (var i = lastPosition; i > lastPosition - 8; i--)
                {
                    if (GetItem(i) is NotificationViewModel notification)
                    {
                        tasks.Add(notification.FetchEvent());
                    }
                }
                Task.WaitAll(tasks.ToArray());
            });
        }

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            // Stored before the fetch so a later data-set change prefetches around the row bound
            // last.
            lastPosition = position;
            // The fetch for this row starts only while the list is at rest, and binding does not
            // wait for it.
            Task.Factory.StartNew(async () =>
            {
                if (GetItem(position) is NotificationViewModel notification)
                {
                    if (!_scrolling.IsScrolling)
                    {
                        await notification.FetchEvent();
                    }
                }
            });

            MvxCachedImageView rightIcon = holder.ItemView.FindViewById<MvxCachedImageView>(Resource.Id.list_item_notification_right_icon_deletion);

            if (rightIcon != null)
            {
                // The scrolling source is cast to NotificationsFragment to read EditMode; the
                // delete icon shows only in edit mode.
                if ((_scrolling as NotificationsFragment).EditMode)
                {
                    rightIcon.Visibility = ViewStates.Visible;
                }
                else
                {
                    rightIcon.Visibility = ViewStates.Gone;
                }

            }

            // Base binding runs last, after visibility has been set on the delete icon.
            base.OnBindViewHolder(holder, position);
        }

    }
}
