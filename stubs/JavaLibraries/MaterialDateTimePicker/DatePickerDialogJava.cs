// Stands in for the Java side of com.calrario.materialdatetimepicker.date: the DatePickerDialog (its DatePickerController),
// the default DateRangeLimiter, MonthAdapter.CalendarDay and the Version and ScrollOrientation enums.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Java.Util;

namespace JavaLibraries.MaterialDateTimePicker
{
    [JavaClass("com/calrario/materialdatetimepicker/date/DatePickerDialog$Version")]
    public sealed class DatePickerVersionJava : JavaEnum
    {
        public static readonly DatePickerVersionJava VERSION_1 = new DatePickerVersionJava("VERSION_1", 0), VERSION_2 = new DatePickerVersionJava("VERSION_2", 1);
        DatePickerVersionJava(string name, int ordinal) : base(name, ordinal) { }
    }

    [JavaClass("com/calrario/materialdatetimepicker/date/DatePickerDialog$ScrollOrientation")]
    public sealed class ScrollOrientationJava : JavaEnum
    {
        public static readonly ScrollOrientationJava HORIZONTAL = new ScrollOrientationJava("HORIZONTAL", 0), VERTICAL = new ScrollOrientationJava("VERTICAL", 1);
        ScrollOrientationJava(string name, int ordinal) : base(name, ordinal) { }
    }

    /// <summary>A day; the month counts from 0.</summary>
    [JavaClass("com/calrario/materialdatetimepicker/date/MonthAdapter$CalendarDay")]
    public class CalendarDayJava
    {
        public CalendarDayJava(int year, int month, int day) { Year = year; Month = month; Day = day; }
        public int Year { get; }
        public int Month { get; }
        public int Day { get; }
        public int GetYear() => Year;
        public int GetMonth() => Month;
        public int GetDay() => Day;
    }

    [JavaClass("com/calrario/materialdatetimepicker/date/DefaultDateRangeLimiter")]
    public class DefaultDateRangeLimiterJava
    {
        int _minYear = 1900, _maxYear = 2100;

        public void SetYearRange(int startYear, int endYear)
        {
            if (endYear < startYear)
                throw new Java.Lang.IllegalArgumentException("Year end must be larger than or equal to year start");
            (_minYear, _maxYear) = (startYear, endYear);
        }

        public int GetMinYear() => Start.Year;
        public int GetMaxYear() => End.Year;
        public Calendar GetStartDate() => Cal(Start);
        public Calendar GetEndDate() => Cal(End);
        public bool IsOutOfRange(int year, int month, int day) => new DateTime(year, month + 1, day) is var d && (d < Start || d > End);
        public Calendar SetToNearestDate(Calendar day) => Cal(day.ToDateTime().Date < Start ? Start : day.ToDateTime().Date > End ? End : day.ToDateTime().Date);

        DateTime Start => new DateTime(_minYear, 1, 1);
        DateTime End => new DateTime(_maxYear, 12, 31);

        internal static Calendar Cal(DateTime date)
        {
            var c = Calendar.Instance;
            c.Set(date.Year, date.Month - 1, date.Day);
            return c;
        }
    }

    /// <summary>The date picker dialog: a header with the picked date, a month of days, a list of years, Cancel and OK.</summary>
    [JavaClass("com/calrario/materialdatetimepicker/date/DatePickerDialog")]
    public class DatePickerDialogJava
    {
        const string DateSet = "(Lcom/calrario/materialdatetimepicker/date/DatePickerDialog;III)V";
        static readonly System.Globalization.CultureInfo Inv = System.Globalization.CultureInfo.InvariantCulture;
        readonly DefaultDateRangeLimiterJava _default = new DefaultDateRangeLimiterJava();
        readonly List<object> _changeListeners = new List<object>();
        object _listener, _limiter;
        Calendar[] _highlighted = new Calendar[0];
        DatePickerVersionJava _version = DatePickerVersionJava.VERSION_2;
        DateTime _day = DateTime.Today, _month;
        TextView _weekday, _monthAndDay, _year, _title;
        GridView _days;
        ListView _years;

        public DatePickerDialogJava() { _limiter = _default; }

        public void Initialize(object callBack, int year, int monthOfYear, int dayOfMonth)
        {
            _listener = callBack;
            _day = new DateTime(year, monthOfYear + 1, dayOfMonth);
        }

        public void SetVersion(DatePickerVersionJava version) => _version = version;
        public DatePickerVersionJava GetVersion() => _version;
        public ScrollOrientationJava GetScrollOrientation() => _version == DatePickerVersionJava.VERSION_1 ? ScrollOrientationJava.VERTICAL : ScrollOrientationJava.HORIZONTAL;
        public void SetYearRange(int startYear, int endYear) => _default.SetYearRange(startYear, endYear);
        public void SetHighlightedDays(Calendar[] highlightedDays) => _highlighted = highlightedDays ?? new Calendar[0];
        public void SetDateRangeLimiter(object dateRangeLimiter) => _limiter = dateRangeLimiter ?? _default;

        // ---- DatePickerController ----
        public int GetAccentColor() => unchecked((int)0xFF009688);
        /// <summary>
        /// Always false here; the library's dialog reports true once a dark theme is set.
        /// </summary>
        public bool IsThemeDark() => false;
        public int GetFirstDayOfWeek() => 1;
        public Locale GetLocale() => Locale.Default;
        public Java.Util.TimeZone GetTimeZone() => Java.Util.TimeZone.Default;
        /// <summary>
        /// An empty body here; the library's dialog gives haptic feedback when vibration is on, as
        /// it is by default.
        /// </summary>
        public void TryVibrate() { }
        public Calendar GetStartDate() => (Calendar)Limiter("getStartDate", "()Ljava/util/Calendar;");
        public Calendar GetEndDate() => (Calendar)Limiter("getEndDate", "()Ljava/util/Calendar;");
        public int GetMinYear() => (int)Limiter("getMinYear", "()I");
        public int GetMaxYear() => (int)Limiter("getMaxYear", "()I");
        public bool IsOutOfRange(int year, int month, int day) => (bool)Limiter("isOutOfRange", "(III)Z", year, month, day);
        public CalendarDayJava GetSelectedDay() => new CalendarDayJava(_day.Year, _day.Month - 1, _day.Day);
        public void RegisterOnDateChangedListener(object listener) => _changeListeners.Add(listener);
        public void UnregisterOnDateChangedListener(object listener) => _changeListeners.Remove(listener);

        public bool IsHighlighted(int year, int month, int day) =>
            _highlighted.Any(c => c.Get(Calendar.Year) == year && c.Get(Calendar.Month) == month && c.Get(Calendar.DayOfMonth) == day);

        public void OnYearSelected(int year) => Select(new DateTime(year, _day.Month, Math.Min(_day.Day, DateTime.DaysInMonth(year, _day.Month))));

        public void OnDayOfMonthSelected(int year, int month, int day) => Select(new DateTime(year, month + 1, day));

        object Limiter(string name, string signature, params object[] args) => PickerViews.Call(_limiter, name, signature, args);

        void Select(DateTime day)
        {
            _day = ((Calendar)Limiter("setToNearestDate", "(Ljava/util/Calendar;)Ljava/util/Calendar;", DefaultDateRangeLimiterJava.Cal(day))).ToDateTime().Date;
            _month = new DateTime(_day.Year, _day.Month, 1);
            foreach (var listener in _changeListeners.ToList())
                PickerViews.Call(listener, "onDateChanged", "()V");
            Refresh();
        }

        public View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var root = new LinearLayout(inflater.Context) { Orientation = Orientation.Vertical };
            _weekday = PickerViews.Text(root, "mdtp_date_picker_header");
            _monthAndDay = PickerViews.Text(root, "mdtp_date_picker_month_and_day");
            _year = PickerViews.Text(root, "mdtp_date_picker_year", () => ShowYears(true));
            var month = PickerViews.Row(root, "mdtp_month_navigation");
            PickerViews.Button(month, "mdtp_previous_month_arrow", "<", () => Turn(-1));
            _title = PickerViews.Text(month, "mdtp_month_title");
            PickerViews.Button(month, "mdtp_next_month_arrow", ">", () => Turn(1));
            _days = PickerViews.List(root, new GridView(inflater.Context) { NumColumns = 7 }, "mdtp_day_picker",
                () => DateTime.DaysInMonth(_month.Year, _month.Month), i => (i + 1).ToString(Inv),
                i => !IsOutOfRange(_month.Year, _month.Month - 1, i + 1), i => _month.AddDays(i) == _day,
                i => IsHighlighted(_month.Year, _month.Month - 1, i + 1), i => OnDayOfMonthSelected(_month.Year, _month.Month - 1, i + 1));
            _years = PickerViews.List(root, new ListView(inflater.Context), "mdtp_year_picker",
                () => GetMaxYear() - GetMinYear() + 1, i => (GetMinYear() + i).ToString(Inv), i => true, i => GetMinYear() + i == _day.Year,
                i => false, i => { OnYearSelected(GetMinYear() + i); ShowYears(false); });
            var buttons = PickerViews.Row(root, "mdtp_done_background");
            PickerViews.Button(buttons, "mdtp_cancel", "CANCEL", () => PickerViews.Dismiss(this));
            PickerViews.Button(buttons, "mdtp_ok", "OK", () =>
            {
                TryVibrate();
                PickerViews.Call(_listener, "onDateSet", DateSet, this, _day.Year, _day.Month - 1, _day.Day);
                PickerViews.Dismiss(this);
            });
            ShowYears(false);
            Select(_day);
            return root;
        }

        void Turn(int months)
        {
            var month = _month.AddMonths(months);
            if (month.Year >= GetMinYear() && month.Year <= GetMaxYear())
                _month = month;
            Refresh();
        }

        void ShowYears(bool years)
        {
            _years.Visibility = years ? ViewStates.Visible : ViewStates.Gone;
            _days.Visibility = years ? ViewStates.Gone : ViewStates.Visible;
        }

        void Refresh()
        {
            if (_days == null)
                return;
            _weekday.Text = _day.ToString("dddd", Inv);
            _monthAndDay.Text = _day.ToString("MMM d", Inv).ToUpperInvariant();
            _year.Text = _day.Year.ToString(Inv);
            _title.Text = _month.ToString("MMMM yyyy", Inv);
            PickerViews.Refresh(_days);
            PickerViews.Refresh(_years);
        }
    }
}
