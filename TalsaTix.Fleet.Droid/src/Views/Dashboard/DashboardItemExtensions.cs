/*
 * Maps a dashboard item to the type of the fragment page that shows it. Callers get a Type to
 * present, not an instance.
 */
using System;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDistance;
using TalsaTix.Fleet.Droid.Views.Dashboard.AvTripDuration;
using TalsaTix.Fleet.Droid.Views.Dashboard.DrivingEvents;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    public static class DashboardItemExtensions
    {
        /// <summary>
        /// The dashboard page that shows an item; each page loads its own view model.
        /// </summary>
        public static Type ToDashboardFragmentType(this DashboardItemType item)
        {
            // Only three items have a page. Any other value, including an integer cast to the enum
            // outside its members, throws ArgumentOutOfRangeException, so a new item needs its own
            // case here.
            switch (item)
            {
                case DashboardItemType.DrivingEvents:
                    return typeof(DrivingEventsFragment);
                case DashboardItemType.AverageTripDistance:
                    return typeof(AverageTripDistanceFragment);
                case DashboardItemType.AverageTripDuration:
                    return typeof(AverageTripDurationFragment);
                default:
                    throw new ArgumentOutOfRangeException(nameof(item), "No dashboard page for this item");
            }
        }
    }
}
