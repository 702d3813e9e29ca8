/*
 * Inflates the dashboard widget title bar into this LinearLayout and looks up the title text view
 * and the header row once in the constructor, exposing both read-only for widgets to fill.
 */
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.Widget;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    public class DashboardWidgetHeader : LinearLayout
    {
        public AppCompatTextView WidgetTitle { get; private set; }
        public LinearLayout Toolbar { get; private set; }

        public DashboardWidgetHeader(Context context) : base(context)
        {
            Inflate(Context, Resource.Layout.view_dashboard_widget_header, this);
            FindViewElements();
        }

        private void FindViewElements()
        {
            WidgetTitle = FindViewById<AppCompatTextView>(Resource.Id.toolbarTitle);
            Toolbar = FindViewById<LinearLayout>(Resource.Id.header);
        }
    }
}
