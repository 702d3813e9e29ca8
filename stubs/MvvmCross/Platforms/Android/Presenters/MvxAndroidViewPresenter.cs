// Stands in for MvvmCross.Platforms.Android.Presenters: the presenter showing view models as activities (StartActivity) or fragments (transactions into a container of the host activity or fragment), and closing them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using Fragment = AndroidX.Fragment.App.Fragment;
using FragmentManager = AndroidX.Fragment.App.FragmentManager;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public class MvxAndroidViewPresenter : MvxViewPresenter, IMvxAndroidViewPresenter
    {
        readonly MvxViewsContainer _views = new MvxViewsContainer();
        // Shows waiting for their host (an activity being started, a fragment without its view yet), retried as views appear.
        readonly List<Func<bool>> _pending = new List<Func<bool>>();
        readonly HashSet<Type> _hostsStarting = new HashSet<Type>();
        bool _runningPending;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            AndroidViewAssemblies = androidViewAssemblies?.ToList() ?? new List<Assembly>();
            _views.AddAll(AndroidViewAssemblies);
            if (Mvx.IoCProvider.TryResolve<MvxAndroidLifetimeMonitor>(out var monitor))
                monitor.ActivityStarted += (s, a) => RunPending();
        }

        protected IEnumerable<Assembly> AndroidViewAssemblies { get; }

        // Views not typed by a view model (plain MvxFragment) are matched by name: TripEventFragment shows TripEventViewModel.
        public void AddViewModelAssemblies(IEnumerable<Assembly> assemblies)
        {
            var viewModels = assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract).ToList();
            foreach (var view in AndroidViewAssemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(IMvxView).IsAssignableFrom(t) && !t.IsAbstract && MvxViewsContainer.ViewModelTypeOf(t) == null))
            {
                var stem = new[] { "Activity", "Fragment", "View" }.Where(view.Name.EndsWith).Select(e => view.Name.Substring(0, view.Name.Length - e.Length)).FirstOrDefault() ?? view.Name;
                if (viewModels.FirstOrDefault(t => t.Name == stem + "ViewModel") is Type vm && !_views.TryGetViewType(vm, out _))
                    _views.Add(vm, view);
            }
        }

        protected virtual Activity CurrentActivity => Mvx.IoCProvider.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null;
        protected virtual FragmentManager CurrentFragmentManager => (CurrentActivity as FragmentActivity)?.SupportFragmentManager;
        protected Type GetViewType(Type viewModelType) => _views.GetViewType(viewModelType);

        public virtual MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request)
        {
            var viewType = GetViewType(request.ViewModelType);
            MvxBasePresentationAttribute attribute = null;
            if (typeof(IMvxOverridePresentationAttribute).IsAssignableFrom(viewType) && viewType.GetConstructor(Type.EmptyTypes) != null)
                attribute = ((IMvxOverridePresentationAttribute)Activator.CreateInstance(viewType)).PresentationAttribute(request);
            if (attribute == null)
            {
                var all = viewType.GetCustomAttributes<MvxBasePresentationAttribute>(true).ToList();
                var hostType = (CurrentActivity as IMvxView)?.ViewModel?.GetType();
                attribute = all.OfType<MvxFragmentPresentationAttribute>().FirstOrDefault(a => a.ActivityHostViewModelType != null && a.ActivityHostViewModelType == hostType) ?? all.FirstOrDefault();
            }
            attribute ??= typeof(Fragment).IsAssignableFrom(viewType) ? new MvxFragmentPresentationAttribute() : new MvxActivityPresentationAttribute();
            attribute.ViewType = viewType;
            attribute.ViewModelType = request.ViewModelType;
            if (attribute is MvxFragmentPresentationAttribute fragment)
                fragment.Tag ??= viewType.FullName;
            return attribute;
        }

        public override Task<bool> Show(MvxViewModelRequest request)
        {
            var attribute = GetPresentationAttribute(request);
            if (!(attribute is MvxFragmentPresentationAttribute fragment))
                return ShowActivity(attribute.ViewType, attribute as MvxActivityPresentationAttribute ?? new MvxActivityPresentationAttribute(), request);
            var host = fragment.ActivityHostViewModelType;
            if (host == null || IsCurrentHost(host))
                return ShowFragment(attribute.ViewType, fragment, request);
            _pending.Add(() => IsCurrentHost(host) && Shown(ShowFragment(attribute.ViewType, fragment, request)));
            if (!_hostsStarting.Contains(host))
                ShowActivity(GetViewType(host), new MvxActivityPresentationAttribute(), new MvxViewModelRequest(host));
            return Task.FromResult(true);
        }

        static bool Shown(Task<bool> show) => !show.IsCompleted || show.Result;

        bool IsCurrentHost(Type hostViewModelType)
            => CurrentActivity is IMvxView view && !CurrentActivity.IsFinishing && hostViewModelType.IsInstanceOfType(view.ViewModel);

        public void RunPending()
        {
            if (_runningPending)
                return;
            _runningPending = true;
            try
            {
                var progress = true;
                while (progress)
                {
                    progress = false;
                    _hostsStarting.RemoveWhere(IsCurrentHost);
                    foreach (var show in _pending.ToList())
                        if (_pending.Contains(show) && show())
                            progress = _pending.Remove(show);
                }
            }
            finally { _runningPending = false; }
        }

        protected virtual Task<bool> ShowActivity(Type view, MvxActivityPresentationAttribute attribute, MvxViewModelRequest request)
        {
            _hostsStarting.Add(request.ViewModelType);
            var intent = CreateIntentForRequest(request);
            if (attribute.Extras != null)
                intent.PutExtras(attribute.Extras);
            ((Context)CurrentActivity ?? Application.Context).StartActivity(intent);
            return Task.FromResult(true);
        }

        protected virtual Intent CreateIntentForRequest(MvxViewModelRequest request)
        {
            var intent = new Intent((Context)CurrentActivity ?? Application.Context, GetViewType(request.ViewModelType));
            if (request is MvxViewModelInstanceRequest instance && instance.ViewModelInstance != null)
                MvxAndroidViewModelHandover.Put(intent, instance.ViewModelInstance);
            if (CurrentActivity == null)
                intent.AddFlags(ActivityFlags.NewTask);
            return intent;
        }

        protected virtual Task<bool> ShowFragment(Type view, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var manager = CurrentFragmentManager;
            if (attribute.FragmentHostViewType != null)
            {
                var host = FindFragment(f => attribute.FragmentHostViewType.IsInstanceOfType(f) && f.View != null);
                if (host == null)
                {
                    _pending.Add(() => FindFragment(f => attribute.FragmentHostViewType.IsInstanceOfType(f) && f.View != null) != null && Shown(ShowFragment(view, attribute, request)));
                    return Task.FromResult(true);
                }
                manager = host.ChildFragmentManager;
            }
            if (manager == null)
                return Task.FromResult(false);
            PerformShowFragmentTransaction(manager, attribute, request);
            return Task.FromResult(true);
        }

        protected virtual Fragment CreateFragment(Type view, MvxViewModelRequest request)
        {
            var fragment = (Fragment)Activator.CreateInstance(view);
            if (fragment is IMvxView mvxView)
                mvxView.ViewModel = (request as MvxViewModelInstanceRequest)?.ViewModelInstance ?? MvxNavigationService.LoadViewModel(request.ViewModelType);
            return fragment;
        }

        static int Flag(MvxFragmentPresentationAttribute attribute) => attribute.PopBackStackImmediateFlag == MvxPopBackStack.Inclusive ? FragmentManager.PopBackStackInclusive : 0;

        protected virtual void PerformShowFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var fragment = attribute.IsCacheableFragment ? fragmentManager.FindFragmentByTag(attribute.Tag) : null;
            if (fragment is IMvxView cached && request is MvxViewModelInstanceRequest instance)
                cached.ViewModel = instance.ViewModelInstance;
            fragment ??= CreateFragment(attribute.ViewType, request);
            if (!string.IsNullOrEmpty(attribute.PopBackStackImmediateName))
                fragmentManager.PopBackStackImmediate(attribute.PopBackStackImmediateName, Flag(attribute));
            var ft = fragmentManager.BeginTransaction();
            // The EnterAnimation, ExitAnimation, PopEnterAnimation and PopExitAnimation values of
            // the attribute are never applied in this stub, so fragments always appear without
            // custom animations; MvvmCross calls SetCustomAnimations on the transaction when those
            // values are set.
            if (attribute.TransitionStyle != int.MinValue)
                ft.SetTransitionStyle(attribute.TransitionStyle);
            if (attribute.AddToBackStack)
                ft.AddToBackStack(attribute.Tag);
            // A DialogFragment view has no separate show path here and is placed with Replace like
            // any other fragment, while MvvmCross shows dialogs through
            // MvxDialogFragmentPresentationAttribute and the dialog's own Show.
            ft.Replace(attribute.FragmentContentId, fragment, attribute.Tag);
            ft.CommitAllowingStateLoss();
            fragmentManager.ExecutePendingTransactions();
            RunPending();
        }

        // Searches the current activity's fragments and their children, depth first.
        protected Fragment FindFragment(Func<Fragment, bool> match) => CurrentFragmentManager == null ? null : Find(CurrentFragmentManager, match);

        static Fragment Find(FragmentManager manager, Func<Fragment, bool> match)
        {
            foreach (var fragment in manager.Fragments.ToList())
            {
                var found = match(fragment) ? fragment : fragment.Host != null ? Find(fragment.ChildFragmentManager, match) : null;
                if (found != null)
                    return found;
            }
            return null;
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            var fragment = FindFragment(f => f is IMvxView v && ReferenceEquals(v.ViewModel, viewModel));
            if (fragment is DialogFragment dialog)
                dialog.DismissAllowingStateLoss();
            else if (fragment != null)
            {
                var attribute = GetPresentationAttribute(new MvxViewModelInstanceRequest(viewModel)) as MvxFragmentPresentationAttribute
                    ?? new MvxFragmentPresentationAttribute { ViewType = fragment.GetType(), Tag = fragment.Tag };
                return Task.FromResult(TryPerformCloseFragmentTransaction(fragment.ParentFragmentManager, attribute));
            }
            else if (CurrentActivity is IMvxView view && ReferenceEquals(view.ViewModel, viewModel))
                CurrentActivity.Finish();
            else
                return Task.FromResult(false);
            return Task.FromResult(true);
        }

        protected virtual bool TryPerformCloseFragmentTransaction(FragmentManager fragmentManager, MvxFragmentPresentationAttribute fragmentAttribute)
        {
            if (fragmentManager.BackStackEntryCount > 0)
            {
                var name = string.IsNullOrWhiteSpace(fragmentAttribute.PopBackStackImmediateName) ? fragmentAttribute.Tag : fragmentAttribute.PopBackStackImmediateName;
                fragmentManager.PopBackStackImmediate(name, Flag(fragmentAttribute));
                OnFragmentPopped(null, null, fragmentAttribute);
                return true;
            }
            var fragment = fragmentManager.FindFragmentByTag(fragmentAttribute.Tag);
            if (fragment == null)
                return false;
            var ft = fragmentManager.BeginTransaction().Remove(fragment);
            ft.CommitAllowingStateLoss();
            OnFragmentPopped(ft, fragment, fragmentAttribute);
            return true;
        }

        protected virtual void OnFragmentPopped(FragmentTransaction ft, Fragment fragment, MvxFragmentPresentationAttribute attribute)
        {
        }
    }
}
