// Stands in for Android (Mono.Android / AndroidX / Material): Java.Util ArrayList, Calendar, Locale, TimeZone, Date; Java.Util.Concurrent TimeUnit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
    public class ArrayList : Java.Lang.Object, IEnumerable
    {
        private readonly System.Collections.ArrayList _items;
        public ArrayList() { _items = new System.Collections.ArrayList(); }
        public ArrayList(ICollection items) { _items = new System.Collections.ArrayList(items); }
        public int Size() => _items.Count;
        public Java.Lang.Object Get(int index) => _items[index] as Java.Lang.Object;
        public bool Add(Java.Lang.Object item) { _items.Add(item); return true; }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country) { Language = language ?? ""; Country = country ?? ""; }
        public string Language { get; }
        public string Country { get; }
        public static Locale Default { get; set; } = FromCulture(CultureInfo.CurrentCulture);
        public static Locale English { get; } = new Locale("en");
        public string DisplayName => ToCulture().DisplayName;
        public string ToLanguageTag() => Country == "" ? Language : Language + "-" + Country;
        /// <summary>
        /// Keeps the case as given, where Java's forLanguageTag lowercases the language and
        /// uppercases the country.
        /// </summary>
        public static Locale ForLanguageTag(string tag) { var p = (tag ?? "").Split('-', '_'); return new Locale(p[0], p.Length > 1 ? p[1] : ""); }
        public CultureInfo ToCulture() { try { return new CultureInfo(ToLanguageTag()); } catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; } }
        public static Locale FromCulture(CultureInfo c) => ForLanguageTag(string.IsNullOrEmpty(c.Name) ? "en-US" : c.Name);
        public override string ToString() => Country == "" ? Language : Language + "_" + Country;
    }

    public class TimeZone : Java.Lang.Object
    {
        private TimeZone(TimeZoneInfo info) { Info = info; }
        public TimeZoneInfo Info { get; }
        public string ID => Info.Id;
        public static TimeZone Default => new TimeZone(TimeZoneInfo.Local);
        public static TimeZone GetTimeZone(string id)
        {
            try { return new TimeZone(TimeZoneInfo.FindSystemTimeZoneById(id)); }
            catch (TimeZoneNotFoundException) { return new TimeZone(TimeZoneInfo.Utc); }
        }
    }

    public class Date : Java.Lang.Object
    {
        public Date() : this(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) { }
        public Date(long time) { Time = time; }
        public long Time { get; set; }
    }

    public class Calendar : Java.Lang.Object
    {
        public const int Year = 1, Month = 2, DayOfMonth = 5, DayOfYear = 6, DayOfWeek = 7, AmPm = 9, Hour = 10, HourOfDay = 11, Minute = 12, Second = 13, Millisecond = 14;
        private DateTime _local;

        protected Calendar() { _local = DateTime.Now; TimeZone = TimeZone.Default; }
        public static Calendar Instance => new Calendar();
        public static Calendar GetInstance(TimeZone zone) => new Calendar { TimeZone = zone, _local = TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone.Info) };
        public TimeZone TimeZone { get; set; }

        public long TimeInMillis
        {
            get => new DateTimeOffset(_local, TimeZone.Info.GetUtcOffset(_local)).ToUnixTimeMilliseconds();
            set => _local = TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeMilliseconds(value), TimeZone.Info).DateTime;
        }

        public Date Time { get => new Date(TimeInMillis); set => TimeInMillis = value.Time; }

        public int Get(int field) => field switch
        {
            Year => _local.Year, Month => _local.Month - 1, DayOfMonth => _local.Day, DayOfYear => _local.DayOfYear, DayOfWeek => (int)_local.DayOfWeek + 1,
            Hour => _local.Hour % 12, HourOfDay => _local.Hour, Minute => _local.Minute, Second => _local.Second, Millisecond => _local.Millisecond,
            AmPm => _local.Hour < 12 ? 0 : 1, _ => 0,
        };

        public void Set(int field, int value)
        {
            var d = _local;
            // Fields not listed, such as Hour, AmPm and DayOfWeek, are silently ignored, while
            // Java's Calendar sets them.
            _local = field switch
            {
                Year => d.AddYears(value - d.Year), Month => d.AddMonths(value - (d.Month - 1)), DayOfMonth => d.AddDays(value - d.Day),
                HourOfDay => d.AddHours(value - d.Hour), Minute => d.AddMinutes(value - d.Minute), Second => d.AddSeconds(value - d.Second),
                Millisecond => d.AddMilliseconds(value - d.Millisecond), _ => d,
            };
        }

        /// <summary>
        /// Resets milliseconds to zero, where Java's set(year, month, date) leaves them unchanged.
        /// </summary>
        public void Set(int year, int month, int date) => _local = new DateTime(year, 1, 1, _local.Hour, _local.Minute, _local.Second).AddMonths(month).AddDays(date - 1);
        /// <summary>
        /// Resets seconds and milliseconds to zero, where Java leaves them unchanged.
        /// </summary>
        public void Set(int year, int month, int date, int hourOfDay, int minute) => _local = new DateTime(year, 1, 1, hourOfDay, minute, 0).AddMonths(month).AddDays(date - 1);

        public void Add(int field, int amount) => _local = field switch
        {
            Year => _local.AddYears(amount), Month => _local.AddMonths(amount), DayOfMonth or DayOfYear or DayOfWeek => _local.AddDays(amount),
            Hour or HourOfDay => _local.AddHours(amount), Minute => _local.AddMinutes(amount), Second => _local.AddSeconds(amount), _ => _local,
        };

        public DateTime ToDateTime() => _local;
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>
    /// Declares only Nanoseconds, unlike Java's TimeUnit with seven units.
    /// </summary>
    public enum TimeUnit { Nanoseconds }
}
