// The host example: the user's side of the device: what the screen shows and the taps, typing, picks and back presses.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content.Res;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Tabs;

namespace AndroidHost
{
    public sealed partial class Device
    {
        private List<Dialog> Dialogs()
        {
            lock (Dialog.Showing) return Dialog.Showing.Where(d => d.Window.DecorView.Visibility == ViewStates.Visible && (d.Context is not Activity a || a == Top)).ToList();
        }

        /// <summary>The top activity's visible view tree, then its open dialogs', a line a view.</summary>
        private string Screen()
        {
            var text = new StringBuilder();
            var windows = Dialogs().Select(d => (Name: d.GetType().Name, d.Title, d.Window)).ToList();
            if (Top != null) windows.Insert(0, (Top.GetType().Name, Top.Title, Top.Window));
            else text.Append("(no activity)\n");
            foreach (var w in windows)
            {
                text.Append(w.Name).Append(string.IsNullOrEmpty(w.Title) ? "" : " \"" + Escape(w.Title) + "\"").Append('\n');
                foreach (var child in w.Window.ContentParent.Children) Print(child, 1, text);
            }
            return text.ToString().TrimEnd('\n');
        }

        private static void Print(View view, int depth, StringBuilder text)
        {
            if (view.Visibility != ViewStates.Visible) return;
            text.Append(' ', depth * 2).Append(Describe(view)).Append('\n');
            foreach (var child in ShownChildren(view)) Print(child, depth + 1, text);
        }

        private static string Describe(View view)
        {
            var line = new StringBuilder(view.GetType().Name);
            if (IdName(view) is string id) line.Append(" #").Append(id);
            var shown = view switch
            {
                EditText t when (t.InputType & InputTypes.TextVariationPassword) != 0 => new string('*', t.Text.Length),
                TextView t => t.Text,
                Toolbar bar => bar.Title,
                _ => null,
            };
            if (!string.IsNullOrEmpty(shown)) line.Append(" \"").Append(Escape(shown)).Append('"');
            if (view is TextView { Hint: { Length: > 0 } hint }) line.Append(" hint=\"").Append(Escape(hint)).Append('"');
            if (view is ICheckable { Checked: true }) line.Append(" checked");
            if (!view.Enabled) line.Append(" enabled=false");
            if (view.Selected) line.Append(" selected");
            var items = view switch
            {
                AdapterView list => list.Count,
                RecyclerView recycler => recycler.ItemCount,
                ViewPager pager => pager.Adapter?.Count ?? 0,
                TabLayout tabs => TabCount(tabs),
                _ => -1,
            };
            if (items >= 0) line.Append(" items=").Append(items);
            if (view is ViewPager p) line.Append(" current=").Append(p.CurrentItem);
            if (view is VideoView { VideoUri: { } video } player) line.Append(" video=").Append(video).Append(player.IsPlaying ? " playing" : "");
            if (view is ProgressBar { Indeterminate: false } progressBar) line.Append(" progress=").Append(progressBar.Progress).Append('/').Append(progressBar.Max);
            if (view is ImageView { ImageResourceId: not 0 } image && Resources.System.Lookup(image.ImageResourceId) is { } src) line.Append(" src=").Append(src.Name);
            else if (view is ImageView { Drawable: Android.Graphics.Drawables.BitmapDrawable { Bitmap: { } bitmap } }) line.Append(" bitmap=").Append(bitmap.Width).Append('x').Append(bitmap.Height);
            if (view is Android.Gms.Maps.MapView { Map: { } map }) line.Append(MapLine(map));
            if (view is ImageView { Drawable: Android.Graphics.Drawables.PictureDrawable { Picture: { } picture } }) line.Append(PictureLine(picture));
            if (view is Com.Telerik.Widget.Chart.Visualization.Common.RadChartViewBase chart) line.Append(ChartLine(chart));
            if (view is Com.Telerik.Widget.Primitives.Legend.RadLegendView { LegendProvider: { } legend }) line.Append(" legend=").Append(string.Join(", ", legend.LegendInfos.Select(i => "\"" + Escape(i.Title) + "\"")));
            return line.ToString();
        }

        /// <summary>A map's markers and polylines with their points, and its camera.</summary>
        private static string MapLine(Android.Gms.Maps.GoogleMap map)
        {
            static string At(Android.Gms.Maps.Model.LatLng p) => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0000},{1:0.0000})", p.Latitude, p.Longitude);
            var c = map.CameraPosition;
            return " markers=" + map.Markers.Count + string.Concat(map.Markers.Select(m => " " + At(m.Position) + string.Concat(m.Icon?.Bitmap?.Pictures.Take(1).Select(p => "[" + PictureLine(p).Trim() + "]") ?? new string[0])))
                + " polylines=" + map.Polylines.Count + string.Concat(map.Polylines.Select(l => " [" + string.Join(" ", l.Points.Select(At)) + "]"))
                + " camera=" + At(c.Target) + string.Format(System.Globalization.CultureInfo.InvariantCulture, " zoom={0:0.#}", c.Zoom);
        }

        /// <summary>A picture drawable from the SVG parser: its asset and the colours it draws with.</summary>
        private static string PictureLine(Android.Graphics.Picture picture) =>
            " picture=" + (picture.Source ?? "?") + " colours=" + string.Join(",", picture.Calls.SelectMany(c => System.Text.RegularExpressions.Regex.Matches(c, "#[0-9A-F]{8}").Select(m => m.Value)).Distinct());
        /// <summary>A chart's series: each one's legend title, if it has one in the legend, and its points as category=value; then the labels its renderers drew.</summary>
        private static string ChartLine(Com.Telerik.Widget.Chart.Visualization.Common.RadChartViewBase chart) =>
            " series=" + chart.Series.Size() + string.Concat(chart.Series.OfType<Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries>().Select(s =>
                " [" + (s.IsVisibleInLegend && s.LegendTitle != null ? "\"" + Escape(s.LegendTitle) + "\" " : "")
                + string.Join(", ", s.DataPoints.Select(p => p.Category + "=" + p.Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture))) + "]"))
            + (chart is Com.Telerik.Widget.Chart.Visualization.CartesianChart.RadCartesianChartView cartesian ? DrawnLabels(cartesian) : "");

        /// <summary>Draws the chart and gives the texts its label renderers drew: the series' labels, then the category axis's.</summary>
        private static string DrawnLabels(Com.Telerik.Widget.Chart.Visualization.CartesianChart.RadCartesianChartView chart)
        {
            chart.Draw(new Android.Graphics.Canvas());
            static string Texts(string name, IReadOnlyList<string> texts) => texts.Count == 0 ? "" : " " + name + "=" + string.Join(", ", texts.Select(t => "\"" + Escape(t) + "\""));
            return Texts("labels", chart.DrawnLabels) + Texts("axis", chart.DrawnAxisLabels);
        }

        private static string Escape(string s) => (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "").Replace("\"", "\\\"");

        /// <summary>The first visible view with that id (OUTER/ID: inside the view OUTER), or, given "TEXT" in quotes, showing
        /// exactly that text (views with no id name): in the open dialogs, front first, then in the top activity.</summary>
        private View Find(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new HostError("missing view id");
            var text = id.Length > 1 && id[0] == '"' && id[^1] == '"' ? id[1..^1] : null;
            var slash = text == null ? id.LastIndexOf('/') : -1;
            var roots = slash > 0 ? new[] { Find(id[..slash]) }
                : Enumerable.Reverse(Dialogs()).Select(d => d.Window.DecorView).Concat(Top == null ? new View[0] : new[] { Top.Window.DecorView });
            return roots.SelectMany(Visible).FirstOrDefault(v => text == null ? IdName(v) == id[(slash + 1)..] : v is TextView t && t.Text == text)
                ?? throw new HostError("no visible view " + (text == null ? "#" : "") + id);
        }

        private static IEnumerable<View> Visible(View view) =>
            view.Visibility != ViewStates.Visible ? new View[0] : new[] { view }.Concat(ShownChildren(view).SelectMany(Visible));

        /// <summary>A pager shows only its current page.</summary>
        private static IEnumerable<View> ShownChildren(View view) => view switch
        {
            ViewPager pager => pager.CurrentPageView is View page ? new[] { page } : new View[0],
            ViewGroup group => group.Children.ToList(),
            _ => new View[0],
        };

        /// <summary>A view's id by its resource name; an id the app gave as a plain number reads as that number.</summary>
        private static string IdName(View view) => view.Id == View.NoId ? null
            : Resources.System.Lookup(view.Id) is { Type: "id" } e ? e.Name.Replace("android:", "") : view.Id.ToString();

        /// <summary>A tap goes to the view, or else to the nearest parent handling it (a list row: the list's item click).</summary>
        private void Tap(string id)
        {
            var view = Find(id);
            if (!view.Enabled) throw new HostError("#" + id + " is disabled");
            if (view is Toolbar toolbar) { toolbar.PerformNavigationClick(); return; }
            if (view is AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout swipe) { swipe.PerformRefresh(); return; }
            if (view is Android.Gms.Maps.MapView { Map: { } map }) { map.ClickMap(map.CameraPosition.Target); return; }
            for (var v = view; v != null; v = v.Parent as View)
            {
                if (v.Parent is AdapterView list and not AbsSpinner) { list.PerformItemClick(v, list.IndexOfChild(v), list.IndexOfChild(v)); return; }
                if (v.PerformClick()) return;
            }
        }

        private void TypeText(string id, string text)
        {
            var view = Find(id);
            var field = view as EditText ?? Visible(view).OfType<EditText>().FirstOrDefault() ?? view as TextView ?? throw new HostError("#" + id + " takes no text");
            if (!field.Enabled) throw new HostError("#" + id + " is disabled");
            field.RequestFocus();
            field.Text = text;
        }

        private void PickItem(string id, int n)
        {
            var view = Find(id);
            int Check(int count) => n >= 0 && n < count ? n : throw new HostError("#" + id + " has no item " + n + " (" + count + " items)");
            switch (view)
            {
                case AbsSpinner spinner: spinner.SetSelection(Check(spinner.Count)); break;
                case AdapterView list: list.PerformItemClick(list.ItemViewAt(Check(list.Count)), n, n); break;
                case RecyclerView recycler: recycler.GetChildAt(Check(recycler.ChildCount)).PerformClick(); break;
                case ViewPager pager: pager.CurrentItem = Check(pager.Adapter?.Count ?? 0); break;
                case TabLayout tabs: tabs.GetTabAt(Check(TabCount(tabs))).Select(); break;
                case Android.Gms.Maps.MapView { Map: { } map }: map.ClickMarker(map.Markers[Check(map.Markers.Count)]); break;
                case ViewGroup group when Visible(group).OfType<Com.Telerik.Widget.Chart.Visualization.Common.RadChartViewBase>().FirstOrDefault() is { } chart: // a chart's bars: a tap on one of its first series
                    var bars = chart.Series.OfType<Com.Telerik.Widget.Chart.Visualization.CartesianChart.Series.Categorical.BarSeries>().First().DataPoints;
                    chart.TapDataPoint(bars[Check(bars.Count)]);
                    break;
                default: // a plain container's items: its clickable views (menu entries the app gives no id)
                    var items = ShownChildren(view).Where(c => c.Clickable && c.Visibility == ViewStates.Visible).ToList();
                    items[Check(items.Count)].PerformClick();
                    break;
            }
        }

        /// <summary>Scrolls the list so that item N is its first visible one.</summary>
        private void ScrollList(string id, int first) =>
            (Find(id) as AbsListView ?? throw new HostError("#" + id + " is no list")).ReportScroll(first);

        private static int TabCount(TabLayout tabs)
        {
            var n = 0;
            while (tabs.GetTabAt(n) != null) n++;
            return n;
        }

        /// <summary>Back goes to the front dialog, else an open popup menu, else the top activity.</summary>
        private void Back()
        {
            if (Dialogs().LastOrDefault() is Dialog dialog) dialog.OnBackPressed();
            else if (PopupMenu.Current != null) PopupMenu.Current.Dismiss();
            else (Top ?? throw new HostError("no activity")).OnBackPressed();
        }
    }
}
