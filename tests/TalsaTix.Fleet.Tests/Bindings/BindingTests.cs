// The SVG parser (Svgandroid) and the date picker (MaterialDateTimePicker), called through their bindings as the app calls them.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Calrario.MaterialDateTimePicker.Date;
using Com.Sollaza.Svgandroid;
using Xunit;

namespace TalsaTix.Fleet.Tests.Bindings
{
    public class BindingTests
    {
        [Fact]
        public void SvgAssetWithSwappedFillGivesPictureInThatColourWithDocumentBounds()
        {
            // The SVG is copied from beside this source file into a tests folder under
            // Resources.AssetDirectory, so the asset path tests/SwapIcon.svg given to the parser
            // finds it; passing true lets a rerun overwrite the earlier copy.
            var assetDir = Path.Combine(Resources.AssetDirectory, "tests");
            Directory.CreateDirectory(assetDir);
            File.Copy(Path.Combine(Here(), "SwapIcon.svg"), Path.Combine(assetDir, "SwapIcon.svg"), true);

            // Both colours are ARGB values written as hex; unchecked lets a literal above
            // int.MaxValue become a negative int. The first is the colour to find, the second its
            // replacement, as the assertions below check.
            using var svg = SVGParser.GetSVGFromAsset(new AssetManager(), "tests/SwapIcon.svg", unchecked((int)0xFF231F20), unchecked((int)0xFF00AA00));

            // The picture keeps its drawing calls as strings, so the fill must show up in the
            // replacement colour and the original must not appear at all.
            Assert.Contains(svg.Picture.Calls, c => c.Contains("#FF00AA00"));
            Assert.DoesNotContain(svg.Picture.Calls, c => c.Contains("#FF231F20"));
            // All four edges are compared as one tuple, so a failure shows every edge at once.
            Assert.Equal((0f, 0f, 24f, 24f), (svg.Bounds.Left, svg.Bounds.Top, svg.Bounds.Right, svg.Bounds.Bottom));
        }

        [Fact]
        public void PickedDateReachesOnDateSetWithMonthCountedFromZero()
        {
            // The activity is taken through create, start and resume before its fragment manager
            // is used to show the dialog.
            var activity = new FragmentActivity();
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            var listener = new DateListener();

            var dpd = new DatePickerDialog();
            // The month is counted from zero, so this preselects the fifth day of the third month
            // of 2024.
            dpd.Initialize(listener, 2024, 2, 5);
            dpd.SetVersion(DatePickerDialog.Version.Version1);
            dpd.Show(activity.FragmentManager, "date");
            // Runs the queued main-thread work so the dialog's view is built before it is
            // searched.
            Looper.MainLooper.RunUntilIdle();
            // The first GridView found is the day grid; the assertion expects position 14 to pick
            // day 15 and leave the month as it was.
            Find<GridView>(dpd.View, v => true).PerformItemClick(null, 14, 14);
            Find<Button>(dpd.View, b => b.Text == "OK").PerformClick();

            Assert.Equal((2024, 2, 15), listener.Picked);
            Assert.Same(dpd, listener.View);
        }

        sealed class DateListener : Java.Lang.Object, DatePickerDialog.IOnDateSetListener
        {
            public (int, int, int) Picked;
            public DatePickerDialog View;

            public void OnDateSet(DatePickerDialog view, int year, int monthOfYear, int dayOfMonth) => (View, Picked) = (view, (year, monthOfYear, dayOfMonth));
        }

        /// <summary>
        /// Depth-first search that checks a view before its children and returns the first match,
        /// or null. The loop condition retests view is ViewGroup on each pass, so a plain view runs
        /// no iterations.
        /// </summary>
        static T Find<T>(View view, Func<T, bool> match) where T : View
        {
            if (view is T found && match(found))
                return found;
            for (var i = 0; view is ViewGroup group && i < group.ChildCount; i++)
                if (Find(group.GetChildAt(i), match) is T child)
                    return child;
            return null;
        }

        /// <summary>
        /// CallerFilePath is filled in at compile time, so this gives the folder of this source
        /// file wherever the tests run from.
        /// </summary>
        static string Here([CallerFilePath] string path = null) => Path.GetDirectoryName(path);
    }
}
