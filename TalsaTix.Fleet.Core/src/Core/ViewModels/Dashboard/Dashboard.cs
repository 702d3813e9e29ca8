/*
 * The dashboard tab and its graph pages. Two single-choice pickers write the chosen date range or
 * site into Settings and then publish a DataChangedMessage. DashboardViewModel reacts to the
 * Dashboard area by reloading the site name and raising its title properties. Each page container
 * reacts to the DashboardRange area by flagging its details widget when that widget cannot show
 * the stored range. Settings is the shared state, and it is always written before the message goes
 * out, so every handler reads the new value. Each widget fetches its entities through
 * IDashboardService and turns them into plotted numbers with Values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Commands;
using TalsaTix.Fleet.Core.Extensions;
using MvvmCross.Plugin.Messenger;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core.Base;
using TalsaTix.Fleet.Core.Messenger;
using TalsaTix.Fleet.Core.Services;
using TalsaTix.Fleet.Core.ViewModels.Common;
using TalsaTix.Fleet.Data.Settings;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.WebApi.Shared.Dto.Common;

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard
{
    /// <summary>
    /// The button's Type is fixed at construction; AppBarButtonViewModel's Type can still be
    /// changed afterwards.
    /// </summary>
    public class WidgetHeaderButtonViewModel : HeaderButtonViewModel
    {
        public WidgetHeaderButtonViewModel(WidgetHeaderButtonType type, AppBarButtonPosition position, int ordinal, ICommand command) : base(position, ordinal, command) { Type = type; }
        public WidgetHeaderButtonType Type { get; }
    }

    /// <summary>The dashboard tab: its graph pages, and the date range and site they show.</summary>
    public class DashboardViewModel : BaseViewModel
    {
        /// <summary>
        /// Both commands are built on first read and reused after that.
        /// </summary>
        IMvxCommand _dateSelection, _siteSelection;
        string _siteName;
        /// <summary>
        /// The token is held for the view model's lifetime because the messenger keeps the
        /// subscription only while its token is referenced.
        /// </summary>
        readonly MvxSubscriptionToken _changes;

        public DashboardViewModel()
        {
            // Only the Dashboard area triggers a reload here; DashboardRange messages pass through
            // and are handled by the page containers.
            _changes = Messenger.Subscribe<DataChangedMessage>(m => { if (m.Area == DataChangedMessage.Dashboard) LoadGraphData().FireAndForget(); });
        }

        /// <summary>
        /// The date picker uses this same mapping, so its list text matches the tab's label.
        /// Last7Days and any value not listed above both map to the Last7Days title.
        /// </summary>
        public static string RangeTitle(DashboardDateRange range) => range switch
        {
            DashboardDateRange.Today => Resources.Today,
            DashboardDateRange.Yesterday => Resources.Yesterday,
            DashboardDateRange.Last30Days => Resources.Last30Days,
            DashboardDateRange.ThisMonth => Resources.ThisMonth,
            DashboardDateRange.LastMonth => Resources.LastMonth,
            _ => Resources.Last7Days
        };

        public override string PageTitle => Resources.DashboardTitle;
        /// <summary>
        /// Holds one entry per DashboardItemType, in the order Enum.GetValues returns them, which
        /// is by underlying value.
        /// </summary>
        public List<DashboardItemType> DashboardItems { get; } = Enum.GetValues<DashboardItemType>().ToList();
        /// <summary>
        /// Recomputed from Settings on each read, so the view shows a new range only after
        /// LoadGraphData raises PropertyChanged for it.
        /// </summary>
        public string SelectedDateType => RangeTitle(Settings.DashboardDateRange);
        /// <summary>
        /// _siteName is null for site id 0, when the sites list is null, or when no site has the
        /// stored id; each of these shows the all-sites text.
        /// </summary>
        public string SelectedSiteText => _siteName ?? Resources.AllSites;
        public IMvxCommand DateSelectionCommand => _dateSelection ??= new MvxAsyncCommand(() => NavigationService.Navigate<DashboardDateSelectionViewModel>());
        public IMvxCommand SiteSelectionsCommand => _siteSelection ??= new MvxAsyncCommand(() => NavigationService.Navigate<DashboardSiteSelectionViewModel>());

        /// <summary>Loads the name of the chosen site and shows the chosen range.</summary>
        public Task LoadGraphData() => RunAsync(async () =>
        {
            // A site id of 0 means all sites, so no service call is made.
            var siteId = Settings.DashboardSiteId;
            // For example, id 5 with sites {3, "North"} and {5, "Depot"} gives "Depot", while id 9
            // gives null.
            _siteName = siteId == 0 ? null : (await Get<IDashboardService>().GetSitesAsync())?.FirstOrDefault(s => s.Id == siteId)?.Name;
            // Both titles read Settings at display time, so both are raised after every load.
            await RaisePropertyChanged(nameof(SelectedSiteText));
            await RaisePropertyChanged(nameof(SelectedDateType));
        });

        /// <summary>Sends open detail graphs back to their overview when the range no longer suits them.</summary>
        public void ResetWhenDateRangeNotSupported() => Publish(DataChangedMessage.DashboardRange);
    }

    /// <summary>
    /// Lists one option per DashboardDateRange and preselects the range currently stored in
    /// Settings.
    /// </summary>
    public class DashboardDateSelectionViewModel : SelectionListViewModel<SelectableItem>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.DateRange;
        protected override Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) =>
            Task.FromResult<IEnumerable<SelectableItem>>(Options(Enum.GetValues<DashboardDateRange>(), DashboardViewModel.RangeTitle, r => r == Settings.DashboardDateRange));

        protected override Task ApplyAsync(IReadOnlyList<SelectableItem> selected)
        {
            // With SingleChoice, selected[0] is the one chosen item, and its Value is cast back to
            // a range.
            Settings.DashboardDateRange = (DashboardDateRange)selected[0].Value;
            // Dashboard makes the tab refresh its titles; DashboardRange then lets each container
            // check whether its details widget still supports the range.
            Publish(DataChangedMessage.Dashboard);
            Publish(DataChangedMessage.DashboardRange);
            return Task.CompletedTask;
        }
    }

    public class DashboardSiteSelectionViewModel : SelectionListViewModel<SelectableItem>
    {
        protected override bool SingleChoice => true;
        public override string PageTitle => Resources.Sites;
        /// <summary>
        /// A synthetic entry with Id 0 comes first, matching the 0-means-all-sites rule in
        /// LoadGraphData. A null sites list leaves only that entry, and the entry whose Id equals
        /// the stored site id is preselected.
        /// </summary>
        protected override async Task<IEnumerable<SelectableItem>> FetchAsync(bool refresh) =>
            new[] { new IdNameDto { Id = 0, Name = Resources.AllSites } }.Concat(await Get<IDashboardService>().GetSitesAsync() ?? new List<IdNameDto>())
                .Select(s => new SelectableItem { Id = s.Id, Name = s.Name, IsSelected = s.Id == Settings.DashboardSiteId });

        protected override Task ApplyAsync(IReadOnlyList<SelectableItem> selected)
        {
            // Only Dashboard is published because changing the site does not affect which ranges
            // the details widgets support.
            Settings.DashboardSiteId = selected[0].Id;
            Publish(DataChangedMessage.Dashboard);
            return Task.CompletedTask;
        }
    }

    /// <summary>A dashboard page: the overview graph and its details graph.</summary>
    public abstract class DashboardContainerViewModel<TMain, TDetails, TEntity> : BaseViewModel
        where TMain : MainWidgetViewModel<TEntity>, new() where TDetails : DetailsWidgetViewModel<TEntity>, new()
    {
        /// <summary>
        /// Held so the messenger subscription stays alive for as long as the container does.
        /// </summary>
        readonly MvxSubscriptionToken _changes;

        protected DashboardContainerViewModel()
        {
            _changes = Messenger.Subscribe<DataChangedMessage>(m =>
            {
                // The handler only ever sets the flag to true; it is never reset here when a
                // supported range is chosen.
                if (m.Area == DataChangedMessage.DashboardRange && !DetailsWidget.SupportsRange(Settings.DashboardDateRange))
                    DetailsWidget.IsSelectedDateNotSupported = true;
            });
        }

        /// <summary>
        /// The new() constraints let each container build its own overview and details widgets with
        /// parameterless constructors.
        /// </summary>
        public TMain MainWidget { get; } = new TMain();
        public TDetails DetailsWidget { get; } = new TDetails();
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents.Main
{
    public class DrivingEventsViewModel : MainWidgetViewModel<DashboardGraphEntity>
    {
        public override string WidgetTitle => Resources.DrivingEventsTitle;
        public override string GraphLabelY => Resources.NumberOfEvents;
        protected override Task<List<DashboardGraphEntity>> FetchAsync() => Get<IDashboardService>().GetDrivingEventsAsync(Query);
        /// <summary>
        /// Each bar is plotted from Value1 alone.
        /// </summary>
        protected override IEnumerable<double> Values(IEnumerable<DashboardGraphEntity> data) => data.Select(d => (double)d.Value1);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents.Details
{
    /// <summary>The chosen event type by asset or driver: this event against the others.</summary>
    public class DrivingEventDetailsViewModel : DetailsWidgetViewModel<DashboardGraphEntity>
    {
        /// <summary>
        /// Falls back to the general title until an event name is known.
        /// </summary>
        public override string WidgetTitle => EventName ?? Resources.DrivingEventsTitle;
        public override string GraphLabelY => Resources.NumberOfEvents;
        public string OtherEventsLegendTitle => Resources.OtherEvents;
        // Nothing to ask for before a bar of the overview chooses an event type.
        protected override Task<List<DashboardGraphEntity>> FetchAsync() => EventId == 0 ? Task.FromResult(new List<DashboardGraphEntity>())
            : Get<IDashboardService>().GetDrivingEventDetailsAsync(EventId, DetailsQuery);
        /// <summary>
        /// Bar height is this event plus the others; for example, Value1 3 and Value2 5 draw a bar
        /// of 8.
        /// </summary>
        protected override IEnumerable<double> Values(IEnumerable<DashboardGraphEntity> data) => data.Select(d => (double)(d.Value1 + d.Value2));
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.DrivingEvents
{
    public class DrivingEventsContainerViewModel : DashboardContainerViewModel<Main.DrivingEventsViewModel, Details.DrivingEventDetailsViewModel, DashboardGraphEntity>
    {
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard
{
    /// <summary>Average trip distance or duration per day (overview) and, for a chosen day, per asset or driver (details).</summary>
    public abstract class AverageTripViewModel : MainWidgetViewModel<DashboardAverageTripGraphEntity>
    {
        /// <summary>
        /// This string is passed to the service to choose the measure; the subclasses give
        /// "distance" or "duration".
        /// </summary>
        protected abstract string Measure { get; }
        protected override Task<List<DashboardAverageTripGraphEntity>> FetchAsync() => Get<IDashboardService>().GetAverageTripsAsync(Measure, Query);
        /// <summary>
        /// The overview plots each entity's AverageValue, while the details widget plots
        /// TotalValue.
        /// </summary>
        protected override IEnumerable<double> Values(IEnumerable<DashboardAverageTripGraphEntity> data) => data.Select(d => d.AverageValue);
    }

    public abstract class AverageTripDetailsViewModel : DetailsWidgetViewModel<DashboardAverageTripGraphEntity>
    {
        protected abstract string Measure { get; }
        /// <summary>
        /// Today and Yesterday are refused, so picking either one flags an open details page as
        /// unsupported; the other ranges are accepted.
        /// </summary>
        public override bool SupportsRange(DashboardDateRange range) => range != DashboardDateRange.Today && range != DashboardDateRange.Yesterday;
        protected override Task<List<DashboardAverageTripGraphEntity>> FetchAsync() => Get<IDashboardService>().GetAverageTripDetailsAsync(Measure, DetailsQuery);
        protected override IEnumerable<double> Values(IEnumerable<DashboardAverageTripGraphEntity> data) => data.Select(d => d.TotalValue);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Main
{
    public class AverageTripDistanceViewModel : AverageTripViewModel
    {
        protected override string Measure => "distance";
        public override string WidgetTitle => Resources.AverageTripDistanceTitle;
        /// <summary>
        /// The label follows the user's measurement unit each time it is read.
        /// </summary>
        public override string GraphLabelY => FleetUnits.Distance(Settings);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance.Details
{
    public class AverageTripDistanceDetailsViewModel : AverageTripDetailsViewModel
    {
        protected override string Measure => "distance";
        public override string WidgetTitle => EventName ?? Resources.AverageTripDistanceTitle;
        public override string GraphLabelY => FleetUnits.Distance(Settings);
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDistance
{
    public class AverageTripDistanceContainerViewModel : DashboardContainerViewModel<Main.AverageTripDistanceViewModel, Details.AverageTripDistanceDetailsViewModel, DashboardAverageTripGraphEntity>
    {
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration.Main
{
    public class AverageTripDurationViewModel : AverageTripViewModel
    {
        protected override string Measure => "duration";
        public override string WidgetTitle => Resources.AverageTripDurationTitle;
        public override string GraphLabelY => Resources.Minutes;
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration.Details
{
    public class AverageTripDurationDetailsViewModel : AverageTripDetailsViewModel
    {
        protected override string Measure => "duration";
        public override string WidgetTitle => EventName ?? Resources.AverageTripDurationTitle;
        public override string GraphLabelY => Resources.Minutes;
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard.AvTripDuration
{
    public class AverageTripDurationContainerViewModel : DashboardContainerViewModel<Main.AverageTripDurationViewModel, Details.AverageTripDurationDetailsViewModel, DashboardAverageTripGraphEntity>
    {
    }
}

namespace TalsaTix.Fleet.Core.ViewModels.Dashboard
{
    static class FleetUnits
    {
        /// <summary>
        /// Looks up the unit label in FleetEnum.DistanceUnits, using the stored MeasurementUnit as
        /// the key.
        /// </summary>
        public static string Distance(IUserSettings settings) => TalsaTix.Fleet.Common.FleetEnum.DistanceUnits[settings.MeasurementUnit];
    }
}
