/*
 * Shows a list of trip events and slides a search bar in or out as the list is scrolled. The base
 * class inflates the layout, and OnCreateView keeps the search field and the list and hooks both
 * of the list's scroll events. HandleScroll sets the slide distance on its first useful call and
 * acts on the stored direction. HandleScrollStateChanged finds the direction by comparing the
 * first visible row with the one seen when the previous scroll began. Both handlers check
 * _searchBarIsVisible before calling ShowSearchBar or HideSearchBar, which set that flag.
 */
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System.Threading.Tasks;

namespace TalsaTix.Fleet.Droid
{
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel),
    Resource.Id.content_frame, addToBackStack: true,
    popBackStackImmediateFlag: MvxPopBackStack.Inclusive)]
    /// <summary>
    /// TripEvents Fragment
    /// </summary>
    public class TripEventsFragment : BaseFragment<TripEventsViewModel>
    {
        /// <summary>
        /// Gets the layout for TripEvents
        /// </summary>
        protected override int FragmentLayoutId
        {
            get { return Resource.Layout.TripEventsFragment; }
        }

        private EditText _searchText;
        private MvxListView _listView;
        /// <summary>
        /// Pixel distance the bar and list slide. It stays 0 until HandleScroll copies the search
        /// bar's height, and any value of 1 or less counts as not yet set.
        /// </summary>
        private float _scrollDistance;
        /// <summary>
        /// Set true when the first visible row moves to a lower index and false when it moves to a
        /// higher one.
        /// </summary>
        private bool _isScrollingDown;
        private bool _searchBarIsVisible;
        /// <summary>
        /// Index of the first visible row when the previous touch scroll or fling began, starting
        /// at 0.
        /// </summary>
        private int _lastTopVisibleItem;

        /// <summary>
        /// Perform inflating of the layout
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);
            _searchText = view.FindViewById<EditText>(Resource.Id.fs_event_filterhidden_searchbar);
            _listView = view.FindViewById<MvxListView>(Resource.Id.list_item_event);
            _listView.ScrollStateChanged += HandleScrollStateChanged;
            _listView.Scroll += HandleScroll;

            return view;
        }

        /// <summary>
        /// Trigger data when resuming the Fragment
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            Task.Run(async () =>
            {
                await ViewModel.FetchTripEvents();
            });
        }

        public void ShowSearchBar()
        {
            _searchBarIsVisible = true;

            // show the search bar
            var moveListDown = new TranslateAnimation(_listView.GetX(), _listView.GetX(), _listView.GetY(), _scrollDistance);
            moveListDown.Duration = 50;
            moveListDown.FillAfter = true;
            // TranslateAnimation takes offsets from the view's own position, and FillAfter keeps
            // the list drawn at _scrollDistance after the 50 ms run. Its layout position does not
            // change.
            _listView.StartAnimation(moveListDown);
            // The bar is made visible first, then slides from an offset equal to its current Y
            // back to 0.
            _searchText.Visibility = ViewStates.Visible;
            TranslateAnimation moveSearchUp = new TranslateAnimation(_searchText.GetX(), _searchText.GetX(), _searchText.GetY(), 0);
            moveSearchUp.Duration = 50;
            moveSearchUp.FillBefore = true;
            _searchText.StartAnimation(moveSearchUp);
        }

        public void HideSearchBar()
        {
            _searchBarIsVisible = false;
            var moveSearchUp = new TranslateAnimation(_searchText.GetX(), _searchText.GetX(), _searchText.GetY(), -_scrollDistance);
            moveSearchUp.Duration = 100;
            moveSearchUp.FillAfter = true;
            _searchText.StartAnimation(moveSearchUp);
            _searchText.Visibility = ViewStates.Gone;

            // The list's end offset is the search bar's Y, read after the bar has been set to
            // Gone.
            TranslateAnimation moveListUp = new TranslateAnimation(_listView.GetX(), _listView.GetX(), _listView.GetY(), _searchText.GetY());
            moveListUp.Duration = 50;
            moveListUp.FillAfter = true;
            _listView.StartAnimation(moveListUp);
        }

        private void HandleScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            // On the first scroll where the bar has a height, this marks the bar as visible, sets
            // the direction flag to true and stores the slide distance. While Height is still 0,
            // this branch runs again on every scroll.
            if(_scrollDistance <= 1)
            {
                _searchBarIsVisible = true;
                _isScrollingDown = true;
                _scrollDistance = _searchText.Height;
            }

            // A show or hide only happens when the direction flag and the visibility flag
            // disagree. For example, a false flag with the bar already hidden calls neither
            // method.
            if (_isScrollingDown)
            {
                if (!_searchBarIsVisible)
                {
                    ShowSearchBar();
                }
            }
            else
            {
                if (_isScrollingDown == false && _searchBarIsVisible)
                {
                    HideSearchBar();
                }
            }
        }

        private void HandleScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            // Returns early unless the event comes from the list hooked in OnCreateView.
            if (e.View.Id != _listView.Id)
                return;

            switch (e.ScrollState)
            {
                case Android.Widget.ScrollState.TouchScroll:
                case Android.Widget.ScrollState.Fling:
                    // Only the start of a touch scroll or a fling is compared. Idle is not
                    // matched, so _lastTopVisibleItem keeps the row seen when the last scroll
                    // began.
                    var topVisibleItem = _listView.FirstVisiblePosition;

                    // Example: a last row of 5 and a current row of 8 means the list moved toward
                    // its end, so the bar hides. A last row of 8 and a current row of 3 shows it.
                    // Equal indices change nothing, but the index is still saved.
                    if (topVisibleItem > _lastTopVisibleItem)
                    {
                        _isScrollingDown = false;
                        if (_searchBarIsVisible)
                        {
                            HideSearchBar();
                        }
                    }
                    else if (topVisibleItem < _lastTopVisibleItem)
                    {
                        _isScrollingDown = true;
                        if (!_searchBarIsVisible)
                        {
                            ShowSearchBar();
                        }
                    }

                    // and save this to check next time
                    _lastTopVisibleItem = topVisibleItem;
                    break;
            }
        }

    }


}
