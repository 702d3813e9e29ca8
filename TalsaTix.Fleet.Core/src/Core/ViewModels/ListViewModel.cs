/*
 * Provides the base for list screens: ListViewModel fetches items through a subclass, keeps them,
 * and refills FilteredList whenever the items or the search text change, calling OnFiltered after
 * each pass. SelectionListViewModel builds on it for lists of SelectableItem. It turns a tap into
 * either a single pick that closes the screen with a result, or a toggle in a multi-choice set,
 * and passes the chosen items to ApplyAsync. SelectableItem carries a display name and any value,
 * and raises a change when its selection flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Language;

namespace TalsaTix.Fleet.Core
{
    /// <summary>An item of a selection list.</summary>
    public interface ISelection
    {
        string Name { get; }
        bool IsSelected { get; set; }
        bool AllOption { get; }
    }

    /// <summary>A list screen that loads, refreshes and selects.</summary>
    public interface ISelections
    {
        bool IsLoading { get; }
        bool IsRefreshing { get; }
        IMvxCommand RefreshCommand { get; }
    }

    public class SelectableItem : MvxNotifyPropertyChanged, ISelection
    {
        bool _isSelected;
        public long Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string SiteName { get; set; }
        public bool AllOption { get; set; }
        /// <summary>
        /// Any object the option stands for; pickers such as the cost type list read it back from
        /// the chosen item.
        /// </summary>
        public object Value { get; set; }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public override string ToString() => Name;
    }
}

namespace TalsaTix.Fleet.Core.ViewModels
{
    /// <summary>A searchable list: the items fetched, the ones matching SearchString in FilteredList, and the item picked.</summary>
    public abstract class ListViewModel<TItem> : BaseViewModel, ISelections where TItem : class
    {
        /// <summary>
        /// Replaced whole on each load, never changed in place.
        /// </summary>
        List<TItem> _items = new List<TItem>();
        string _searchString;
        TItem _selectedItem;
        IMvxCommand _selectCommand, _refreshCommand;

        public IReadOnlyList<TItem> Items => _items;
        public MvxObservableCollection<TItem> FilteredList { get; } = new MvxObservableCollection<TItem>();
        public virtual string FilterBoxLocalization => Resources.Search;
        /// <summary>
        /// Filters again only when the text actually changes.
        /// </summary>
        public string SearchString { get => _searchString; set { if (SetProperty(ref _searchString, value)) ApplyFilter(); } }
        public TItem SelectedItem { get => _selectedItem; set => SetProperty(ref _selectedItem, value); }
        /// <summary>
        /// A null item is ignored.
        /// </summary>
        public IMvxCommand SelectCommand => _selectCommand ??= new MvxAsyncCommand<TItem>(item => item == null ? Task.CompletedTask : OnSelectedAsync(item));
        public IMvxCommand RefreshCommand => _refreshCommand ??= new MvxAsyncCommand(() => LoadAsync(true));

        protected abstract Task<IEnumerable<TItem>> FetchAsync(bool refresh);
        /// <summary>
        /// Case-insensitive substring match on ToString; an item whose ToString is null never
        /// matches.
        /// </summary>
        protected virtual bool Matches(TItem item, string search) => item.ToString()?.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0;
        protected virtual Task OnSelectedAsync(TItem item)
        {
            SelectedItem = item;
            return Task.CompletedTask;
        }

        public override Task Initialize() => LoadAsync(false);

        /// <summary>Fetches the items, then filters them once loading is over, so an empty list shows as such.</summary>
        public async Task<bool> LoadAsync(bool refresh)
        {
            IEnumerable<TItem> items = null;
            // On failure the old items and filter stay as they were.
            var loaded = await RunAsync(async () => items = await FetchAsync(refresh), refresh);
            if (loaded)
                SetItems(items);
            return loaded;
        }

        protected void SetItems(IEnumerable<TItem> items)
        {
            // A null result counts as an empty list.
            _items = items?.ToList() ?? new List<TItem>();
            ApplyFilter();
        }

        protected void ApplyFilter()
        {
            // Leading and trailing spaces are ignored, and a blank search shows every item.
            var search = _searchString?.Trim();
            FilteredList.ReplaceWith(string.IsNullOrEmpty(search) ? _items : _items.Where(i => Matches(i, search)));
            OnFiltered();
        }

        protected virtual void OnFiltered() { }
    }

    /// <summary>
    /// A list of <see cref="SelectableItem"/>s. With SingleChoice (or opened to pick one) tapping an item selects it,
    /// applies it and closes with it as the result; otherwise tapping toggles items (the "all" item toggles every one) and applies the set.
    /// </summary>
    public abstract class SelectionListViewModel<TItem> : ListViewModel<TItem>, IMvxViewModel<bool, TItem> where TItem : SelectableItem
    {
        /// <summary>
        /// MvvmCross uses it to hand the picked item back to the screen that navigated here.
        /// </summary>
        public TaskCompletionSource<object> CloseCompletionSource { get; set; }
        protected virtual bool SingleChoice => false;
        public bool PickOne { get; private set; }
        public void Prepare(bool pickOne) => PickOne = pickOne;
        /// <summary>
        /// The all option is never counted or applied.
        /// </summary>
        public IEnumerable<TItem> Selected => Items.Where(i => i.IsSelected && !i.AllOption);
        public string SelectedCount => string.Format(Resources.SelectedCount, Selected.Count());
        protected override void OnFiltered() => RaisePropertyChanged(nameof(SelectedCount));

        protected override async Task OnSelectedAsync(TItem item)
        {
            SelectedItem = item;
            if (SingleChoice || PickOne)
            {
                // Clears every other item, so only the tapped one shows as chosen.
                foreach (var i in Items)
                    i.IsSelected = i == item;
                // When opened to pick one, the caller receives the item as the result, so nothing
                // is applied here.
                if (!PickOne)
                    await ApplyAsync(new[] { item });
                await NavigationService.Close(this, item);
                return;
            }
            item.IsSelected = !item.IsSelected;
            // Toggling the all option sets every item, including ones hidden by the search, to its
            // new state. Otherwise the all option ends up checked exactly when every other item
            // is: with three items and two checked, checking the third checks all too.
            if (item.AllOption)
                foreach (var i in Items)
                    i.IsSelected = item.IsSelected;
            else if (Items.FirstOrDefault(i => i.AllOption) is TItem all)
                all.IsSelected = Items.Where(i => !i.AllOption).All(i => i.IsSelected);
            await RaisePropertyChanged(nameof(SelectedCount));
            await ApplyAsync(Selected.ToList());
        }

        /// <summary>Takes the chosen items into use (saves the setting or the filter).</summary>
        protected virtual Task ApplyAsync(IReadOnlyList<TItem> selected) => Task.CompletedTask;

        protected static List<SelectableItem> Options<T>(IEnumerable<T> values, Func<T, string> name, Func<T, bool> selected) =>
            values.Select(v => new SelectableItem { Name = name(v), Value = v, IsSelected = selected(v) }).ToList();
    }
}
