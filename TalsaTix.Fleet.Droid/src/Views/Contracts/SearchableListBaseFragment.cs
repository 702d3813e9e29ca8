/*
 * Base fragment for a searchable list that hides the search box when the list is scrolled toward
 * later rows and shows it again when scrolled back. FindViewElements must run after FragmentView,
 * ListViewAdapter and CellTemplateId are set, since it wires the adapter and both scroll events.
 * The scroll-state handler compares the first visible position between touch or fling events to
 * set the direction, and the per-scroll handler applies it; both share the visibility and
 * direction fields so an animation only plays when the state actually changes.
 */
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding.Views;

namespace TalsaTix.Fleet.Droid.Views.Contracts
{
    [Preserve(AllMembers = true)]
    public abstract class SearchableListBaseFragment<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : BaseViewModel
    {
        /// <summary>
        /// True means the bar should be shown; it is set when the first visible position drops and
        /// cleared when it rises.
        /// </summary>
        private bool _isScrollingDown;
        private int _lastTopVisibleItem;
        private int _scrollDistance;
        private bool _searchBarIsVisible = true;

        protected override int FragmentLayoutId => Resource.Layout.fragment_searchable_list;

        public int CellTemplateId { get; set; }

        public View FragmentView { get; set; }

        public TextView TotalLabel { get; private set; }

        public MvxListView ListView { get; private set; }

        public EditText SearchBox { get; private set; }

        public IMvxAdapter ListViewAdapter { get; set; }

        public virtual void FindViewElements()
        {
            ListView = FragmentView.FindViewById<MvxListView>(Resource.Id.listView);
            ListView.Adapter = ListViewAdapter;
            // The adapter is assigned before its template id is set, so ListViewAdapter must not
            // be null here.
            ListView.Adapter.ItemTemplateId = CellTemplateId;
            ListView.ScrollStateChanged += HandleScrollStateChanged;
            ListView.Scroll += HandleScroll;
            SearchBox = FragmentView.FindViewById<EditText>(Resource.Id.searchBox);
        }

        private void HandleScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            // Events from any other list are ignored.
            if (e.View.Id == ListView.Id)
            {
                switch (e.ScrollState)
                {
                    // Only touch scrolls and flings update direction; the idle state leaves
                    // everything as it is.
                    case ScrollState.TouchScroll:
                    case ScrollState.Fling:
                        int currentFirstVisibleItem = ListView.FirstVisiblePosition;

                        // A higher first visible position than last time means later rows came
                        // into view, so the bar is hidden; a lower one shows it again. An equal
                        // position changes nothing.
                        if (currentFirstVisibleItem > _lastTopVisibleItem)
                        {
                            _isScrollingDown = false;
                            if (_searchBarIsVisible)
                            {
                                HideSearchBar();
                            }
                        }
                        else if (currentFirstVisibleItem < _lastTopVisibleItem)
                        {
                            _isScrollingDown = true;
                            if (!_searchBarIsVisible)
                            {
                                ShowSearchBar();
                            }
                        }

                        // Remembered so the next touch or fling compares against this position.
                        _lastTopVisibleItem = currentFirstVisibleItem;
                        break;
                }
            }
        }

        private void HandleScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            // While the distance is 0 or 1, as on the first scroll, state resets to visible and
            // the distance becomes the search box height; if the box height is itself 0 or 1, this
            // reset repeats on every scroll.
            if (_scrollDistance <= 1)
            {
                _searchBarIsVisible = true;
                _isScrollingDown = true;
                _scrollDistance = SearchBox.Height;
            }
            // Applies the direction chosen in HandleScrollStateChanged, animating only when
            // visibility must actually change.
            if (_isScrollingDown)
            {
                if (!_searchBarIsVisible)
                {
                    ShowSearchBar();
                }
            }
            else
            {
                if (!_isScrollingDown && _searchBarIsVisible)
                {
                    HideSearchBar();
                }
            }
        }

        public void ShowSearchBar()
        {
            _searchBarIsVisible = true;

            // The list slides from its current Y offset to 0 over 50 ms and keeps that end
            // position because of FillAfter.
            var listAnimation = new TranslateAnimation(ListView.GetX(), ListView.GetX(), ListView.GetY(), 0);
            listAnimation.Duration = 50;
            listAnimation.FillAfter = true;
            ListView.StartAnimation(listAnimation);

            SearchBox.Visibility = ViewStates.Visible;
            var searchBoxAnimation = new TranslateAnimation(SearchBox.GetX(), SearchBox.GetX(), SearchBox.GetY(), 0);
            searchBoxAnimation.Duration = 50;
            // FillBefore applies the animation's start position before it begins, so the box
            // starts from its offset rather than flashing in place.
            searchBoxAnimation.FillBefore = true;
            SearchBox.StartAnimation(searchBoxAnimation);
        }

        public void HideSearchBar()
        {
            _searchBarIsVisible = false;

            // The box slides up by the stored distance, the search box height, over 100 ms.
            var searchBoxAnimation = new TranslateAnimation(SearchBox.GetX(), SearchBox.GetX(), SearchBox.GetY(), -_scrollDistance);
            searchBoxAnimation.Duration = 100;
            searchBoxAnimation.FillAfter = true;
            SearchBox.StartAnimation(searchBoxAnimation);
            // Setting Gone right after starting the slide takes the box out of layout at once.
            SearchBox.Visibility = ViewStates.Gone;


            // The list is animated toward the search box's Y so it fills the space the box left.
            var listAnimation = new TranslateAnimation(ListView.GetX(), ListView.GetX(), ListView.GetY(), SearchBox.GetY());
            listAnimation.Duration = 50;
            listAnimation.FillAfter = true;
            ListView.StartAnimation(listAnimation);
        }
    }
}
