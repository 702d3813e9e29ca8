/*
 * Backs the dashboard's graph widgets. WidgetViewModel holds one graph's entity type, loading
 * flag, data and scale. It reloads them from the dashboard range and site in the settings when it
 * is set up, when its Edit button is tapped, or when a Dashboard DataChangedMessage arrives;
 * subclasses supply the fetch and the values to plot. GraphScale turns those values into the axis
 * maximum and step. MainWidgetViewModel adds bar selection, and DetailsWidgetViewModel adds a back
 * button, a most/least toggle and a query narrowed to the chosen day range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Extensions;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services.Requests;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Dashboard;
using TalsaTix.Fleet.Language;
using TalsaTix.Mobile.Core.WebApi.Shared.Models.Helpers;

namespace TalsaTix.Fleet.Core.Base
{
    /// <summary>A bar graph's scale: the highest value and the step between axis lines.</summary>
    public class GraphScale
    {
        public GraphScale(IEnumerable<double> values)
        {
            // An empty sequence gives a maximum of 0 instead of the exception Max throws when
            // there are no elements.
            MaxValue = values.DefaultIfEmpty(0).Max();
            // Aims at about five axis lines; the floor of 1 keeps rough positive, so Log10 is
            // defined even for all-zero or negative data.
            var rough = Math.Max(MaxValue, 1) / 5;
            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(rough)));
            // Rounds rough up to 1, 2, 5 or 10 times its power of ten: a maximum of 37 gives rough
            // 7.4, magnitude 1 and step 10, and a maximum of 130 gives rough 26, magnitude 10 and
            // step 50. First finds a step because 10 × magnitude is above rough.
            MajorStep = new[] { 1, 2, 5, 10 }.Select(m => m * magnitude).First(s => s >= rough);
        }

        public double MaxValue { get; }
        public double MajorStep { get; }
    }

    /// <summary>A dashboard graph widget: its data for the dashboard's date range, site and entity type, and its header buttons.</summary>
    public abstract class WidgetViewModel<TEntity> : BaseViewModel
    {
        List<TEntity> _dataList;
        bool _isLoadingGraph;
        /// <summary>
        /// Starts as the empty scale so a view can bind to it before the first load.
        /// </summary>
        GraphScale _graph = new GraphScale(new double[0]);
        DashboardEntityType _entityType;
        readonly MvxSubscriptionToken _changes;

        protected WidgetViewModel()
        {
            WidgetHeaderButtons.Add(new WidgetHeaderButtonViewModel(WidgetHeaderButtonType.Edit, AppBarButtonPosition.Right, 1,
                new MvxAsyncCommand(() => RefreshWidgetDataAsync(SelectedEntityType == DashboardEntityType.Assets ? DashboardEntityType.Drivers : DashboardEntityType.Assets))));
            // The token is kept in a field because the messenger drops a subscription once its
            // token is collected; only the Dashboard area reloads this widget.
            _changes = Messenger.Subscribe<DataChangedMessage>(m => { if (m.Area == DataChangedMessage.Dashboard) RefreshWidgetDataAsync(SelectedEntityType).FireAndForget(); });
        }

        public abstract string WidgetTitle { get; }
        public abstract string GraphLabelY { get; }
        public string GraphLabelTop => $"{DashboardViewModel.RangeTitle(Settings.DashboardDateRange)} - {(SelectedEntityType == DashboardEntityType.Assets ? Resources.Assets : Resources.Drivers)}";
        public string EmptyMessage => Resources.NoGraphData;
        public MvxObservableCollection<WidgetHeaderButtonViewModel> WidgetHeaderButtons { get; } = new MvxObservableCollection<WidgetHeaderButtonViewModel>();
        /// <summary>
        /// ShowGraph is raised only when the list instance actually changes.
        /// </summary>
        public List<TEntity> DataList { get => _dataList; protected set { if (SetProperty(ref _dataList, value)) RaisePropertyChanged(nameof(ShowGraph)); } }
        public bool ShowGraph => DataList?.Count > 0;
        public bool IsLoadingGraph { get => _isLoadingGraph; private set => SetProperty(ref _isLoadingGraph, value); }
        public GraphScale Graph { get => _graph; private set => SetProperty(ref _graph, value); }
        public DashboardEntityType SelectedEntityType { get => _entityType; set => SetProperty(ref _entityType, value); }
        public long EventId { get; set; }
        public string EventName { get; set; }
        public ModelZonedDateTime DayStart { get; set; }
        public ModelZonedDateTime DayEnd { get; set; }

        /// <summary>
        /// Builds a new query on each read, so a caller may change it without affecting others;
        /// range and site are read from Settings at that moment.
        /// </summary>
        protected DashboardQuery Query => new DashboardQuery { Range = Settings.DashboardDateRange, SiteId = Settings.DashboardSiteId, Entity = SelectedEntityType };
        protected abstract Task<List<TEntity>> FetchAsync();
        protected abstract IEnumerable<double> Values(IEnumerable<TEntity> data);

        /// <summary>
        /// Starts the load without awaiting it, so the caller returns at once.
        /// </summary>
        public void SetupWidget() => RefreshWidgetDataAsync(SelectedEntityType).FireAndForget();

        public async Task RefreshWidgetDataAsync(DashboardEntityType entityType)
        {
            // The entity type is set first so that the labels and the Query built during the fetch
            // use it.
            SelectedEntityType = entityType;
            await RaisePropertyChanged(nameof(GraphLabelTop));
            await RaisePropertyChanged(nameof(WidgetTitle));
            IsLoadingGraph = true;
            List<TEntity> data = null;
            // A null result becomes an empty list; if RunAsync does not let the delegate finish,
            // data stays null and the fallbacks below give an empty graph.
            await RunAsync(async () => data = await FetchAsync() ?? new List<TEntity>());
            // The scale is set before DataList, whose setter raises ShowGraph, so the graph
            // appears with its axes already computed.
            Graph = new GraphScale(Values(data ?? new List<TEntity>()));
            DataList = data ?? new List<TEntity>();
            IsLoadingGraph = false;
        }
    }

    /// <summary>The overview graph of a dashboard page; tapping a bar (IsGraphSelected) opens the details.</summary>
    public abstract class MainWidgetViewModel<TEntity> : WidgetViewModel<TEntity>
    {
        bool _isGraphSelected;
        public bool IsGraphSelected { get => _isGraphSelected; set => SetProperty(ref _isGraphSelected, value); }
    }

    /// <summary>The details graph of a dashboard page: back to the overview, and most/least first.</summary>
    public abstract class DetailsWidgetViewModel<TEntity> : WidgetViewModel<TEntity>
    {
        bool _isBackSelected, _isViewingLeast;
        // Until a bar of the overview is chosen there are no details to show: the page starts on the overview.
        bool _isSelectedDateNotSupported = true;
        IMvxCommand _toggleCommand;

        protected DetailsWidgetViewModel()
        {
            WidgetHeaderButtons.Add(new WidgetHeaderButtonViewModel(WidgetHeaderButtonType.Upload, AppBarButtonPosition.Left, 1, new MvxCommand(() =>
            {
                // Setting true then false pulses the property. Bound views see the change to true,
                // and the reset lets the next tap raise it again, which SetProperty would not do
                // while the value stays true.
                IsBackSelected = true;
                IsBackSelected = false;
            })));
        }

        public bool IsBackSelected { get => _isBackSelected; set => SetProperty(ref _isBackSelected, value); }
        public bool IsSelectedDateNotSupported { get => _isSelectedDateNotSupported; set => SetProperty(ref _isSelectedDateNotSupported, value); }
        public bool IsViewingLeast { get => _isViewingLeast; private set { if (SetProperty(ref _isViewingLeast, value)) RaisePropertyChanged(nameof(ToggleLabelHighlighted)); } }
        public string ToggleLabel => Resources.Showing;
        public string ToggleLabelHighlighted => IsViewingLeast ? Resources.Least : Resources.Most;
        public IMvxCommand ToggleCommand => _toggleCommand ??= new MvxAsyncCommand(() =>
        {
            // Flips the order and then reloads; DetailsQuery sends the new order as LeastFirst.
            IsViewingLeast = !IsViewingLeast;
            return RefreshWidgetDataAsync(SelectedEntityType);
        });

        /// <summary>The details shown for the chosen bar only make sense over several days.</summary>
        public virtual bool SupportsRange(DashboardDateRange range) => true;

        public void ResetWidget()
        {
            IsViewingLeast = false;
            // The order goes back to most first and the data is dropped, so ShowGraph is false
            // until the next load; the flag is set from the range now in the settings.
            IsSelectedDateNotSupported = !SupportsRange(Settings.DashboardDateRange);
            DataList = null;
        }

        protected DashboardQuery DetailsQuery
        {
            get
            {
                var query = Query;
                query.LeastFirst = IsViewingLeast;
                // Day bounds are sent as ISO 8601 round-trip strings; an unset bound stays null.
                query.DayStart = DayStart?.ToDateTimeOffset().ToString("o");
                query.DayEnd = DayEnd?.ToDateTimeOffset().ToString("o");
                return query;
            }
        }
    }
}
