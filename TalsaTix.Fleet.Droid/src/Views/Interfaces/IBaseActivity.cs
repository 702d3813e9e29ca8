/*
 * Declares what an activity offers its screens: toolbar, progress bar and title widgets, awaitable
 * keyboard hiding, action bar visibility, and back listener registration.
 */
using System.Threading.Tasks;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using TalsaTix.Fleet.Droid.Views.Navigation;
using TalsaTix.Fleet.Droid.Views.Utils;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TalsaTix.Fleet.Droid.Views.Interfaces
{
    public interface IBaseActivity
    {
        Toolbar Toolbar { get; }
        ProgressBar ProgressBar { get; }
        Task HideSoftKeyboard();
        AppCompatTextView PageTitle { get; }
        /// <summary>
        /// RemoveOnBackListener takes no argument and undoes this registration.
        /// </summary>
        void SetOnBackListener(IOnBackListener listener);
        void RemoveOnBackListener();
        void ShowHideActionBar(bool show);
    }
}
