/*
 * A SwipeRefreshLayout whose pull gesture runs RefreshCommand when the command is set and can
 * execute.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Util;
using AndroidX.SwipeRefreshLayout.Widget;

namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// A pull-to-refresh layout whose pull runs RefreshCommand.
    /// </summary>
    public class MvxSwipeRefreshLayout : SwipeRefreshLayout
    {
        public MvxSwipeRefreshLayout(Context context) : this(context, null)
        {
        }

        public MvxSwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Refresh += OnRefresh;
        }

        public ICommand RefreshCommand { get; set; }

        private void OnRefresh(object sender, EventArgs e)
        {
            // A null command, or one that cannot execute, makes the pull do nothing here.
            if (RefreshCommand?.CanExecute(null) == true)
            {
                RefreshCommand.Execute(null);
            }
        }
    }
}
