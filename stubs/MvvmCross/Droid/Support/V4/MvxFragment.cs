// Stands in for MvvmCross.Droid.Support.V4: MvxFragment and MvxDialogFragment (binding context, view model and its lifecycle calls).
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Droid.Support.V4
{
    public class MvxFuncLayoutInflaterHolder : IMvxLayoutInflaterHolder
    {
        readonly Func<LayoutInflater> _inflater;
        public MvxFuncLayoutInflaterHolder(Func<LayoutInflater> inflater) { _inflater = inflater; }
        public LayoutInflater LayoutInflater => _inflater();
    }

    // What MvxFragment and MvxDialogFragment share (they derive from different Android bases).
    public static class MvxFragmentLifecycle
    {
        public static IMvxAndroidBindingContext NewBindingContext(AndroidX.Fragment.App.Fragment fragment)
            => new MvxAndroidBindingContext(null, new MvxFuncLayoutInflaterHolder(() => LayoutInflater.From(fragment.Activity)));

        public static void Created(IMvxView view, Type viewModelType)
        {
            if (view.ViewModel == null && viewModelType != null && !viewModelType.IsInterface && !viewModelType.IsAbstract)
                view.ViewModel = MvxNavigationService.LoadViewModel(viewModelType);
            view.ViewModel?.ViewCreated();
        }

        // A fragment's view exists now: shows waiting for it as their host can go ahead.
        public static void ViewCreated()
        {
            if (Mvx.IoCProvider.TryResolve<IMvxAndroidViewPresenter>(out var presenter) && presenter is MvxAndroidViewPresenter android)
                android.RunPending();
        }
    }

    public class MvxFragment : AndroidX.Fragment.App.Fragment, IMvxFragmentView
    {
        public MvxFragment() { BindingContext = MvxFragmentLifecycle.NewBindingContext(this); }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = MvxFragmentLifecycle.NewBindingContext(this); }

        public IMvxAndroidBindingContext BindingContext { get; set; }
        IMvxBindingContext IMvxBindingContextOwner.BindingContext { get => BindingContext; set => BindingContext = (IMvxAndroidBindingContext)value; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set { DataContext = value; OnViewModelSet(); }
        }

        protected virtual Type ViewModelType => null;
        public virtual void OnViewModelSet() { }

        public MvxFluentBindingDescriptionSet<TTarget, TSource> CreateBindingSet<TTarget, TSource>() where TTarget : class, IMvxBindingContextOwner
            => new MvxFluentBindingDescriptionSet<TTarget, TSource>((TTarget)(object)this);

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxFragmentLifecycle.Created(this, ViewModelType);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this.EnsureBindingContextIsSet(inflater);
            return base.OnCreateView(inflater, container, savedInstanceState);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            MvxFragmentLifecycle.ViewCreated();
        }

        public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }

        // A fragment's bindings end with its view; shown again, it binds afresh in OnCreateView.
        public override void OnDestroyView() { base.OnDestroyView(); BindingContext?.ClearAllBindings(); }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsRemoving || (Activity?.IsFinishing ?? true));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) BindingContext?.ClearAllBindings();
            base.Dispose(disposing);
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public MvxFragment() { }
        protected MvxFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new TViewModel ViewModel { get => base.ViewModel as TViewModel; set => base.ViewModel = value; }
        protected override Type ViewModelType => typeof(TViewModel);
    }

    public class MvxDialogFragment : DialogFragment, IMvxFragmentView
    {
        public MvxDialogFragment() { BindingContext = MvxFragmentLifecycle.NewBindingContext(this); }
        protected MvxDialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = MvxFragmentLifecycle.NewBindingContext(this); }

        public IMvxAndroidBindingContext BindingContext { get; set; }
        IMvxBindingContext IMvxBindingContextOwner.BindingContext { get => BindingContext; set => BindingContext = (IMvxAndroidBindingContext)value; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set { DataContext = value; OnViewModelSet(); }
        }

        protected virtual Type ViewModelType => null;
        public virtual void OnViewModelSet() { }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            MvxFragmentLifecycle.Created(this, ViewModelType);
        }

        public override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        public override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        public override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        public override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }

        // A fragment's bindings end with its view; shown again, it binds afresh in OnCreateView.
        public override void OnDestroyView() { base.OnDestroyView(); BindingContext?.ClearAllBindings(); }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsRemoving || (Activity?.IsFinishing ?? true));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) BindingContext?.ClearAllBindings();
            base.Dispose(disposing);
        }
    }
}
