// Stands in for the Java side of com.calrario.materialdatetimepicker.time: the TimePickerDialog, Timepoint, its TYPE
// enum, the default TimepointLimiter and the dialog's Version enum.
using System;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Interop;

namespace JavaLibraries.MaterialDateTimePicker
{
    [JavaClass("com/calrario/materialdatetimepicker/time/TimePickerDialog$Version")]
    public sealed class TimePickerVersionJava : JavaEnum
    {
        public static readonly TimePickerVersionJava VERSION_1 = new TimePickerVersionJava("VERSION_1", 0), VERSION_2 = new TimePickerVersionJava("VERSION_2", 1);
        TimePickerVersionJava(string name, int ordinal) : base(name, ordinal) { }
    }

    [JavaClass("com/calrario/materialdatetimepicker/time/Timepoint$TYPE")]
    public sealed class TimepointTypeJava : JavaEnum
    {
        public static readonly TimepointTypeJava HOUR = new TimepointTypeJava("HOUR", 0), MINUTE = new TimepointTypeJava("MINUTE", 1), SECOND = new TimepointTypeJava("SECOND", 2);
        TimepointTypeJava(string name, int ordinal) : base(name, ordinal) { }
    }

    [JavaClass("com/calrario/materialdatetimepicker/time/Timepoint")]
    public class TimepointJava
    {
        public TimepointJava(int hour, int minute, int second) { Hour = hour % 24; Minute = minute % 60; Second = second % 60; }
        public int Hour { get; }
        public int Minute { get; }
        public int Second { get; }
        public int GetHour() => Hour;
        public int GetMinute() => Minute;
        public int GetSecond() => Second;
        public override string ToString() => $"{Hour:00}:{Minute:00}:{Second:00}";
    }

    /// <summary>The limiter in force until the app sets one: every time of the day.</summary>
    [JavaClass("com/calrario/materialdatetimepicker/time/DefaultTimepointLimiter")]
    public class DefaultTimepointLimiterJava
    {
        public bool IsOutOfRange(TimepointJava point, int index, TimepointTypeJava resolution) => false;
        public TimepointJava RoundToNearest(TimepointJava time, TimepointTypeJava type, TimepointTypeJava resolution) => time;
    }

    /// <summary>The time picker dialog: the time picked so far, a grid of hours, then one of minutes, Cancel and OK.</summary>
    [JavaClass("com/calrario/materialdatetimepicker/time/TimePickerDialog")]
    public class TimePickerDialogJava
    {
        const string TimeSet = "(Lcom/calrario/materialdatetimepicker/time/TimePickerDialog;III)V";
        const string Point = "Lcom/calrario/materialdatetimepicker/time/Timepoint;";
        const string Type = "Lcom/calrario/materialdatetimepicker/time/Timepoint$TYPE;";
        object _listener, _limiter = new DefaultTimepointLimiterJava();
        TimePickerVersionJava _version = TimePickerVersionJava.VERSION_2;
        int _hour, _minute, _second;
        bool _is24HourMode = true;
        TextView _hours, _minutes;
        GridView _hourPicker, _minutePicker;

        public void Initialize(object callback, int hourOfDay, int minute, int second, bool is24HourMode) =>
            (_listener, _hour, _minute, _second, _is24HourMode) = (callback, hourOfDay, minute, second, is24HourMode);

        public TimePickerVersionJava GetVersion() => _version;
        public void SetVersion(TimePickerVersionJava version) => _version = version;
        public void SetTimepointLimiter(object limiter) => _limiter = limiter ?? new DefaultTimepointLimiterJava();

        bool OutOfRange(int hour, int minute, TimepointTypeJava resolution) =>
            (bool)PickerViews.Call(_limiter, "isOutOfRange", "(" + Point + "I" + Type + ")Z", new TimepointJava(hour, minute, 0), resolution.Ordinal, resolution);

        int HourAt(int i) => _is24HourMode ? i : i % 12 + (_hour >= 12 ? 12 : 0);

        public View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = new LinearLayout(inflater.Context) { Orientation = Orientation.Vertical };
            var header = PickerViews.Row(root, "mdtp_time_display");
            _hours = PickerViews.Text(header, "mdtp_hours", () => ShowMinutes(false));
            PickerViews.Add(header, new TextView(inflater.Context), "mdtp_separator", ":");
            _minutes = PickerViews.Text(header, "mdtp_minutes", () => ShowMinutes(true));
            if (!_is24HourMode)
            {
                PickerViews.Button(header, "mdtp_am_label", "AM", () => { if (_hour >= 12) _hour -= 12; Refresh(); });
                PickerViews.Button(header, "mdtp_pm_label", "PM", () => { if (_hour < 12) _hour += 12; Refresh(); });
            }
            _hourPicker = PickerViews.List(root, new GridView(inflater.Context) { NumColumns = 6 }, "mdtp_hour_picker",
                () => _is24HourMode ? 24 : 12, i => (_is24HourMode ? i : i == 0 ? 12 : i).ToString("00"),
                i => !OutOfRange(HourAt(i), 0, TimepointTypeJava.HOUR), i => HourAt(i) == _hour, i => false,
                i => { _hour = HourAt(i); ShowMinutes(true); });
            _minutePicker = PickerViews.List(root, new GridView(inflater.Context) { NumColumns = 6 }, "mdtp_minute_picker",
                () => 60, i => i.ToString("00"), i => !OutOfRange(_hour, i, TimepointTypeJava.MINUTE), i => i == _minute, i => false,
                i => { _minute = i; Refresh(); });
            var buttons = PickerViews.Row(root, "mdtp_done_background");
            PickerViews.Button(buttons, "mdtp_cancel", "CANCEL", () => PickerViews.Dismiss(this));
            PickerViews.Button(buttons, "mdtp_ok", "OK", () =>
            {
                var time = (TimepointJava)PickerViews.Call(_limiter, "roundToNearest", "(" + Point + Type + Type + ")" + Point,
                    new TimepointJava(_hour, _minute, _second), TimepointTypeJava.HOUR, TimepointTypeJava.SECOND);
                PickerViews.Call(_listener, "onTimeSet", TimeSet, this, time.Hour, time.Minute, time.Second);
                PickerViews.Dismiss(this);
            });
            ShowMinutes(false);
            return root;
        }

        void ShowMinutes(bool minutes)
        {
            _minutePicker.Visibility = minutes ? ViewStates.Visible : ViewStates.Gone;
            _hourPicker.Visibility = minutes ? ViewStates.Gone : ViewStates.Visible;
            Refresh();
        }

        void Refresh()
        {
            _hours.Text = (_is24HourMode ? _hour : _hour % 12 == 0 ? 12 : _hour % 12).ToString("00");
            _minutes.Text = _minute.ToString("00");
            PickerViews.Refresh(_hourPicker);
            PickerViews.Refresh(_minutePicker);
        }
    }
}
