// Stands in for MvvmCross.Platforms.Android.Views: view contracts for activities and fragments, view models handed over through intents, and MvxAndroidTask with activity results.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Platforms.Android.Views
{
    public interface IMvxAndroidView : IMvxView, IMvxBindingContextOwner
    {
    }

    public static class MvxAndroidViewModelHandover
    {
        public const string ExtraKey = "MvxViewModelInstanceKey";
        static readonly Dictionary<int, IMvxViewModel> _cache = new Dictionary<int, IMvxViewModel>();
        static int _next;

        public static void Put(Intent intent, IMvxViewModel viewModel)
        {
            lock (_cache)
            {
                _cache[++_next] = viewModel;
                intent.PutExtra(ExtraKey, _next);
            }
        }

        // The instance the presenter put in the intent, else a new one of the view's view-model type.
        public static IMvxViewModel Take(Intent intent, Type viewModelType)
        {
            var key = intent?.GetIntExtra(ExtraKey, 0) ?? 0;
            lock (_cache)
                if (key != 0 && _cache.TryGetValue(key, out var vm))
                {
                    _cache.Remove(key);
                    return vm;
                }
            return viewModelType == null || viewModelType.IsInterface || viewModelType.IsAbstract ? null : MvxNavigationService.LoadViewModel(viewModelType);
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    public interface IMvxFragmentView : MvvmCross.Platforms.Android.Views.IMvxAndroidView
    {
    }
}

namespace MvvmCross.Platforms.Android.Views.Base
{
    public class MvxIntentResultEventArgs : EventArgs
    {
        public MvxIntentResultEventArgs(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }
        public Result ResultCode { get; }
        public Intent Data { get; }
    }

    // Activities pass their results here; MvxAndroidTask listens while it waits for one.
    public static class MvxIntentResultSink
    {
        public static event EventHandler<MvxIntentResultEventArgs> Result;
        public static void OnResult(MvxIntentResultEventArgs result) => Result?.Invoke(null, result);
    }

    public class MvxAndroidTask : MvxMainThreadDispatchingObject
    {
        protected void StartActivityForResult(int requestCode, Intent intent)
        {
            MvxIntentResultSink.Result -= OnResult;
            MvxIntentResultSink.Result += OnResult;
            // With no top activity this throws a NullReferenceException and no activity starts;
            // MvvmCross instead checks for a null activity, logs it and returns without starting
            // anything.
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            activity.StartActivityForResult(intent, requestCode);
        }

        void OnResult(object sender, MvxIntentResultEventArgs result)
        {
            MvxIntentResultSink.Result -= OnResult;
            ProcessMvxIntentResult(result);
        }

        protected virtual void ProcessMvxIntentResult(MvxIntentResultEventArgs result) { }
    }
}
