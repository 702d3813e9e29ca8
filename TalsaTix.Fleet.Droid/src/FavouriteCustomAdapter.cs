/*
 * Shows a list of favourites grouped by subscription, with a header row before each group whose
 * subscription id is not zero. Setting ItemsSource stores the raw list, subscribes to its
 * collection changes and rebuilds a separate grouped list. Count and GetRawItem read only that
 * grouped list, so the rows come from it and not from ItemsSource. GetBindableView picks the
 * favourite or header layout from each row's type. For favourites it also starts position fetches
 * while the list is at rest and draws the SVG icon in its configured colour.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Com.Sollaza.Svgandroid;
using FFImageLoading.Cache;
using FFImageLoading.Cross;
using TalsaTix.Fleet.Core.Extensions;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Droid.Views.Favourites;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.Application;
using TalsaTix.Fleet.Utilities.Resources;
using MvvmCross;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using static TalsaTix.Fleet.Utilities.AssetIcon;

namespace TalsaTix.Fleet.Droid
{
    public class FavouriteCustomAdapter : MvxAdapter
    {
        private readonly Context _context;
        private readonly IScrolling _scrolling;
        /// <summary>
        /// Grouped rows built by UpdateGroupedList, mixing Tuple&lt;long, string&gt; headers with
        /// FavouriteViewModel items; stays null until a favourites source has been grouped, so
        /// Count is 0 until then.
        /// </summary>
        private IEnumerable _sortedSource;

        public FavouriteCustomAdapter(Context context, IMvxAndroidBindingContext bindingContext, IScrolling scrolling) 
            : base(context, bindingContext)
        {
            _context = context;
            _scrolling = scrolling;
        }

        public override int ViewTypeCount => 1;

        /// <summary>
        /// Raw source as set by the binding; it is only grouped, never shown directly.
        /// </summary>
        private IEnumerable _itemsSource;
        /// <summary>
        /// Weak subscription to the raw source's collection changes, replaced whenever a different
        /// source is set.
        /// </summary>
        private IDisposable _subscription;
        public override IEnumerable ItemsSource 
        {
            get => _itemsSource;
            set => SetItemsSource(value); 
        }

        /// <summary>
        /// The incoming templateId is ignored: favourites get item_favourite and every other row,
        /// such as a subscription header, gets item_favourite_grouped.
        /// </summary>
        protected override View GetBindableView(View convertView, object dataContext, ViewGroup parent, int templateId)
        {
            if(dataContext is FavouriteViewModel)
                templateId = Resource.Layout.item_favourite;
            else
                templateId = Resource.Layout.item_favourite_grouped;

            var view = base.GetBindableView(convertView, dataContext, parent, templateId);
            if (dataContext is FavouriteViewModel fav)
            {
                var moveLiveMapImage = view.FindViewById<ImageView>(Resource.Id.favourite_image_status);

                // With no position the status image is cleared; if PositionNotAvailable also
                // holds, the next step sets the not-available image over the cleared one.
                if (!fav.HasPosition)
                    moveLiveMapImage.SetImageDrawable(null);

                if(fav.PositionNotAvailable)
                    moveLiveMapImage.SetImageResource(Resource.Mipmap.positionNotAvailable);

                // Position fetches are started only while the list is at rest, so rows bound
                // during a fling do not each start a request. Each is tracked as the app's pending
                // work, so none is left running when the app goes down.
                if (!_scrolling.IsScrolling)
                {
                    Task.Run(async () =>
                    {
                        if ((_scrolling.ViewModel as FleetOverviewViewModel).FetchPositions)
                        {
                            await fav.FetchPosition(true);
                        }
                    }).FireAndForget();
                }

                var icon = view.FindViewById<ImageView>(Resource.Id.favourite_icon);
                // The icon is drawn from an SVG picture drawable, and this view is given a
                // software layer for that drawing.
                icon.SetLayerType(LayerType.Software, null);
                icon.SetBackgroundColor(Android.Graphics.Color.Transparent);

                // Drivers always get the "person" icon in "grey", whatever their own Icon and
                // IconColor say.
                var favIconKey = fav.IsDriver ? "person" : fav.Icon;
                var favIconColorKey = fav.IsDriver ? "grey" : fav.IconColor;

                // A key missing from AssetIcons falls back to DefaultAssetIcon; AssetIconColours
                // falls back the same way.
                var favIcon = AssetIcons().Where(s => s.Key.Equals(favIconKey)).Select(s => s.Value).FirstOrDefault() ?? DefaultAssetIcon.Value;
                // ARGB hex with alpha FF; hex parsing into int keeps all eight digits, so a colour
                // whose top bit is set comes out as a negative int.
                var fillColour = int.Parse("FF231f20", System.Globalization.NumberStyles.HexNumber);
                var iconColour = AssetIconColours().Where(s => s.Key.Equals(favIconColorKey)).Select(s => s.Value).FirstOrDefault() ?? DefaultAssetIconColour.Value;
                var iconColourInt = int.Parse(iconColour, System.Globalization.NumberStyles.HexNumber);
                // Both colours are passed to SVGParser together with the asset file chosen above.
                var svg = SVGParser.GetSVGFromAsset(_context.Assets, favIcon, fillColour, iconColourInt);

                if (fav.IsDriver)
                {
                    // Assumes the icon sits in a LinearLayout; other parent layout params would
                    // make this cast throw.
                    LinearLayout.LayoutParams iconLayoutParams = (LinearLayout.LayoutParams)icon.LayoutParameters;
                    iconLayoutParams.Width = 55;
                    iconLayoutParams.Height = 55;
                    icon.LayoutParameters = iconLayoutParams;
                }
                var applicationConfiguration = Mvx.Resolve<IApplicationConfiguration>();
                // The tablet check runs after the driver resize, so a driver row on a tablet ends
                // at 30x30, not 55x55; sizes are pixels.
                if (applicationConfiguration.GetDeviceType() == Common.DeviceType.Tablet)
                {
                    LinearLayout.LayoutParams iconLayoutParams = (LinearLayout.LayoutParams)icon.LayoutParameters;
                    iconLayoutParams.Width = 30;
                    iconLayoutParams.Height = 30;
                    icon.LayoutParameters = iconLayoutParams;
                }
                icon.SetImageDrawable(svg.CreatePictureDrawable());

                var favImage = view.FindViewById<MvxCachedImageView>(Resource.Id.favourite_list_image);
                // Images for favourites are cached in memory only.
                favImage.CacheType = CacheType.Memory;

            }

            // Header rows made by UpdateGroupedList carry the subscription id in Item1 and its
            // name in Item2.
            if (dataContext is Tuple<long, string> subscription)
            {
                var name = view.FindViewById<TextView>(Resource.Id.title);
                name.Text = subscription.Item2;
                var dollarSign = view.FindViewById<TextView>(Resource.Id.dollarSignForSubscription);
                // The id is shown with a "#" prefix, e.g. id 42 becomes "#42".
                dollarSign.Text = "#" + subscription.Item1.ToString();
            }

            return view;
        }

        public string MovementStatus { get; set; }
        /// <summary>
        /// Setting the same source again is ignored unless ReloadOnAllItemsSourceSets is on. The
        /// old subscription is disposed first, so changes to the previous collection stop reaching
        /// the base OnItemsSourceCollectionChanged. Being weak, the new subscription does not keep
        /// this adapter alive through the collection.
        /// </summary>
        protected override void SetItemsSource(IEnumerable value)
        {
            if (Equals(_itemsSource, value) && !ReloadOnAllItemsSourceSets)
                return;

            _subscription?.Dispose();
            _subscription = null;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged notifyCollection)
            {
                _subscription = notifyCollection.WeakSubscribe(OnItemsSourceCollectionChanged);
            }

            UpdateGroupedList();
            // The list shows the new grouped rows and counts.
            base.NotifyDataSetChanged();
        }

        /// <summary>
        /// The base notification runs first and regrouping after it, so the grouped list is rebuilt
        /// from the current ItemsSource on every data-set change.
        /// </summary>
        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();

            UpdateGroupedList();
        }


        /// <summary>
        /// Groups keep the order of first appearance. SubscriptionIds [5, 0, 5, 7] for a, b, c, d
        /// give (5, name), a, c, b, (7, name), d, six rows in all. A source that is not
        /// IEnumerable&lt;FavouriteViewModel&gt; leaves the previous grouped list in place.
        /// </summary>
        void UpdateGroupedList()

        {
            if (ItemsSource is IEnumerable<FavouriteViewModel> favourites)
            {
                var groups = new List<IGrouping<long, FavouriteViewModel>>(favourites.GroupBy(x => x.SubscriptionId));

                var newItemSource = new MvxObservableCollection<object>();
                foreach (var grouping in groups)
                {
                    // Id 0 gets no header, so its favourites appear without a title row.
                    if (grouping.Key != 0)
                        newItemSource.Add(new Tuple<long, string>(grouping.Key, grouping.First().SubscriptionName));

                    newItemSource.AddRange(grouping.ToList());
                }

                _sortedSource = newItemSource;

            }
        }

        /// <summary>
        /// Returns a layout id as the view type for headers and favourites, and 0 for any other
        /// row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var item = GetRawItem(position);
            if (item is Tuple<long, string>)
                return Resource.Layout.item_favourite_grouped;

            if (item is FavouriteViewModel)
                return Resource.Layout.item_favourite;

            return 0;

        }

        /// <summary>
        /// ElementAt walks the sequence; position must be below Count of the grouped list, not the
        /// count of ItemsSource. Until a favourites source is grouped the list is empty.
        /// </summary>
        public override object GetRawItem(int position)
        {
            return _sortedSource?.ElementAt(position);
        }


        /// <summary>
        /// Counts the grouped rows, headers included, so it can exceed the number of favourites in
        /// ItemsSource.
        /// </summary>
        public override int Count => _sortedSource?.Count() ?? 0;

    }
}
