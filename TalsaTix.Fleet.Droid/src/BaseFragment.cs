using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Navigation;
using TalsaTix.Fleet.Droid.Views.Utils;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Base of the app's fragments: inflates FragmentLayoutId with its bindings. While resumed it binds
    /// the host's toolbar to its view model (unless CanBindTitle is false) and, when it implements
    /// IOnBackListener, is the host's back listener.
    /// </summary>
    public abstract class BaseFragment<TViewModel> : MvxFragment<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        private const string ToolbarBindingKey = "BaseFragmentToolbar";

        /// <summary>
        /// Holds the toolbar's bindings apart from the fragment's own, so a fragment that clears all of
        /// its bindings when it rebinds keeps its toolbar buttons working.
        /// </summary>
        private readonly ToolbarBindingOwner _toolbarOwner = new ToolbarBindingOwner();

        protected abstract int FragmentLayoutId { get; }

        protected virtual bool CanBindTitle { get; set; } = true;

        protected IBaseActivity BaseActivity => Activity as IBaseActivity;

        /// <summary>
        /// The toolbar in the fragment's own layout, or else the host's.
        /// </summary>
        protected Toolbar Toolbar { get; set; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            this.EnsureBindingContextIsSet();
            var view = this.BindingInflate(FragmentLayoutId, null);
            Toolbar = view.FindViewById<Toolbar>(Resource.Id.toolbar) ?? BaseActivity?.Toolbar;
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            var host = BaseActivity;
            if (host == null)
            {
                return;
            }

            if (this is IOnBackListener listener)
            {
                host.SetOnBackListener(listener);
            }

            // The tab container leaves the toolbar to the screen of its tab.
            if (CanBindTitle && host.Toolbar != null && !(host is IBaseTitleActivity) && !(this is INavigationFragment))
            {
                _toolbarOwner.BindingContext = new MvxBindingContext(ViewModel);
                _toolbarOwner.BindToolbar(ToolbarBindingKey, host.Toolbar, host.PageTitle);
            }
        }

        public override void OnPause()
        {
            _toolbarOwner.ClearBindings(ToolbarBindingKey);
            if (this is IOnBackListener)
            {
                BaseActivity?.RemoveOnBackListener();
            }
            base.OnPause();
        }

        /// <summary>
        /// By default Back asks before dropping unsaved changes of a dirty-check view model; a
        /// fragment shown inside another (the edit trip's map) leaves it to that one, else to the activity.
        /// </summary>
        public virtual BackState HandleBack()
        {
            return ViewModel is IDirtyCheckViewModel dirtyCheckViewModel
                ? dirtyCheckViewModel.DirtyCheckHandleBack()
                : (ParentFragment as IOnBackListener)?.HandleBack() ?? BackState.NotHandled;
        }

        private sealed class ToolbarBindingOwner : IMvxBindingContextOwner
        {
            public IMvxBindingContext BindingContext { get; set; }
        }
    }
}
