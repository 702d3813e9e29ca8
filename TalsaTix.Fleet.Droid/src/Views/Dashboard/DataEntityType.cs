/*
 * Dashboard data kinds; InteVal is an alias equal to DrivingEvents, value 0.
 */
namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    public enum DataEntityType
    {
        DrivingEvents,
        AvTripDistance,
        AvTripDuration,
        InteVal = DrivingEvents
    }
}
