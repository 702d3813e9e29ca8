using System.Threading.Tasks;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Droid.Extensions;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Utils;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Base of the app's activities: inflates ActivityLayoutId, takes its toolbar (page title, app bar
    /// buttons, loading icon) and passes Back to the one registered back listener first. Activities
    /// marked IBaseTitleActivity bind the toolbar to their own view model; elsewhere the resumed
    /// fragment binds it.
    /// </summary>
    public abstract class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel>, IBaseActivity
        where TViewModel : class, IMvxViewModel
    {
        private IOnBackListener _onBackListener;

        protected abstract int ActivityLayoutId { get; }

        /// <summary>
        /// When true, Back with nothing left to pop (or a listener asking for the close check) sends
        /// the app to the background instead of finishing this activity.
        /// </summary>
        protected virtual bool HasBackAllowedCheck => false;

        public Toolbar Toolbar { get; private set; }
        public ProgressBar ProgressBar { get; private set; }
        public AppCompatTextView PageTitle { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            this.SetOrientation();
            base.OnCreate(bundle);
            SetContentView(ActivityLayoutId);

            Toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            PageTitle = FindViewById<AppCompatTextView>(Resource.Id.page_title);
            ProgressBar = FindViewById<ProgressBar>(Resource.Id.loading_icon);
            if (Toolbar == null)
            {
                return;
            }

            SetSupportActionBar(Toolbar);
            SupportActionBar.SetDisplayShowTitleEnabled(false);
            if (this is IBaseTitleActivity)
            {
                this.BindToolbar(this, Toolbar, PageTitle);
            }
        }

        public Task HideSoftKeyboard()
        {
            var done = new TaskCompletionSource<bool>();
            RunOnUiThread(() =>
            {
                var focus = CurrentFocus;
                if (focus != null)
                {
                    ((InputMethodManager)GetSystemService(InputMethodService)).HideSoftInputFromWindow(focus.WindowToken, HideSoftInputFlags.None);
                    focus.ClearFocus();
                }
                done.TrySetResult(true);
            });
            return done.Task;
        }

        public void SetOnBackListener(IOnBackListener listener) => _onBackListener = listener;

        public void RemoveOnBackListener() => _onBackListener = null;

        public void ShowHideActionBar(bool show)
        {
            if (Toolbar != null)
            {
                Toolbar.Visibility = show ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override void OnBackPressed()
        {
            var state = _onBackListener?.HandleBack() ?? BackState.NotHandled;
            if (state == BackState.Handled)
            {
                return;
            }

            if (HasBackAllowedCheck && (state == BackState.RequiredCloseCheck || SupportFragmentManager.BackStackEntryCount == 0))
            {
                MoveTaskToBack(true);
                return;
            }

            base.OnBackPressed();
        }
    }

    internal static class ToolbarBindings
    {
        /// <summary>
        /// Binds the toolbar of the owner's host to the owner's view model by path: PageTitle to the
        /// title, AppBarButtons to the buttons and IsLoading to the loading icon.
        /// </summary>
        internal static void BindToolbar(this IMvxBindingContextOwner owner, object clearKey, Toolbar toolbar, AppCompatTextView pageTitle)
        {
            owner.ClearBindings(clearKey);
            var set = owner.CreateBindingSet<IMvxBindingContextOwner, IMvxViewModel>();
            if (pageTitle != null)
            {
                set.Bind(pageTitle).For(v => v.Text).To("PageTitle").WithClearBindingKey(clearKey);
            }
            set.Bind(toolbar).For(v => v.BindAppBarButtons()).To("AppBarButtons").WithClearBindingKey(clearKey);
            set.Bind(toolbar).For(v => v.BindProgressBar()).To("IsLoading").WithClearBindingKey(clearKey);
            set.Apply();
        }
    }
}
