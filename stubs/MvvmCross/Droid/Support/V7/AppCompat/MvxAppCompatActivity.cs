// Stands in for MvvmCross.Droid.Support.V7.AppCompat: MvxAppCompatActivity (binding context, view model from the intent, lifecycle calls, bound SetContentView), the splash screen, setup and presenter.
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.App;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Base;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Droid.Support.V7.AppCompat
{
    public class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView, IMvxLayoutInflaterHolder
    {
        public MvxAppCompatActivity() { BindingContext = new MvxAndroidBindingContext(this, this); }
        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { BindingContext = new MvxAndroidBindingContext(this, this); }

        public IMvxAndroidBindingContext BindingContext { get; set; }
        IMvxBindingContext IMvxBindingContextOwner.BindingContext { get => BindingContext; set => BindingContext = (IMvxAndroidBindingContext)value; }
        public object DataContext { get => BindingContext.DataContext; set => BindingContext.DataContext = value; }

        public IMvxViewModel ViewModel
        {
            get => DataContext as IMvxViewModel;
            set { DataContext = value; OnViewModelSet(); }
        }

        protected virtual Type ViewModelType => null;
        protected virtual void OnViewModelSet() { }

        protected override void OnCreate(Bundle bundle)
        {
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            base.OnCreate(bundle);
            if (ViewModel == null)
                ViewModel = MvxAndroidViewModelHandover.Take(Intent, ViewModelType);
            ViewModel?.ViewCreated();
        }

        // Layouts set as content are inflated with their MvxBind bindings.
        public override void SetContentView(int layoutResID) => SetContentView(this.BindingInflate(layoutResID, null));

        protected override void OnStart() { base.OnStart(); ViewModel?.ViewAppearing(); }
        protected override void OnResume() { base.OnResume(); ViewModel?.ViewAppeared(); }
        protected override void OnPause() { ViewModel?.ViewDisappearing(); base.OnPause(); }
        protected override void OnStop() { ViewModel?.ViewDisappeared(); base.OnStop(); }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy(IsFinishing);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            MvxIntentResultSink.OnResult(new MvxIntentResultEventArgs(requestCode, resultCode, data));
        }
    }

    public class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity, IMvxView<TViewModel> where TViewModel : class, IMvxViewModel
    {
        public MvxAppCompatActivity() { }
        protected MvxAppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public new TViewModel ViewModel { get => base.ViewModel as TViewModel; set => base.ViewModel = value; }
        protected override Type ViewModelType => typeof(TViewModel);
    }

    // The launcher: makes sure the setup ran, then runs the registered app start once it is resumed.
    public class MvxSplashScreenAppCompatActivity : MvxAppCompatActivity
    {
        readonly int _resourceId;

        public MvxSplashScreenAppCompatActivity(int resourceId = 0) { _resourceId = resourceId; }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            if (_resourceId != 0)
                SetContentView(_resourceId);
        }

        protected override void OnResume()
        {
            // This stub also finishes the splash when no IMvxAppStart is registered, and it calls
            // GetAppStartHint with no argument, so the hint stays null unless a subclass overrides
            // it; MvvmCross waits for setup to finish, passes the bundle as the hint, and leaves
            // the splash alone when no app start resolves.
            base.OnResume();
            // An app already started goes on where it is: the splash only steps aside.
            if (Mvx.IoCProvider.TryResolve<IMvxAppStart>(out var start) && !start.IsStarted)
                MvxWork.Forget(start.StartAsync(GetAppStartHint()));
            else
                Finish();
        }

        protected virtual object GetAppStartHint(object hint = null) => hint;
    }

    public class MvxAppCompatSetup<TApplication> : MvxAndroidSetup<TApplication> where TApplication : class, IMvxApplication
    {
        protected override IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAppCompatViewPresenter(AndroidViewAssemblies);
    }

    public class MvxAppCompatViewPresenter : MvxAndroidViewPresenter
    {
        public MvxAppCompatViewPresenter(IEnumerable<Assembly> androidViewAssemblies) : base(androidViewAssemblies) { }
    }
}
