using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// A busy overlay: covers its parent with a translucent layer and a spinner while IsLoading, and
    /// takes the touches meant for what lies under it.
    /// </summary>
    public class ProgressModal : RelativeLayout
    {
        private bool _isLoading;

        public ProgressModal(Context context) : base(context)
        {
            LayoutParameters = new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            SetBackgroundColor(Color.Argb(128, 255, 255, 255));
            Clickable = true;
            var spinner = new ProgressBar(context) { Indeterminate = true };
            var spinnerParams = new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            spinnerParams.AddRule(LayoutRules.CenterInParent);
            AddView(spinner, spinnerParams);
            Visibility = ViewStates.Gone;
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }
    }
}
