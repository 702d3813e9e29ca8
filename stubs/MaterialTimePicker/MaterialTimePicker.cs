// Stands in for DT.Xamarin.Android.MaterialTimePicker: the app imports its namespace; the pickers it shows come from the MaterialDateTimePicker binding.
namespace DT.Xamarin.Android.MaterialTimePicker
{
    public enum TimeFormat { Clock12H = 0, Clock24H = 1 }
}
