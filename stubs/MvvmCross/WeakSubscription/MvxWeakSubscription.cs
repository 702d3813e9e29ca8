// Stands in for MvvmCross.WeakSubscription: WeakSubscribe helpers returning disposable subscriptions (held until disposed).
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Input;

namespace MvvmCross.WeakSubscription
{
    public sealed class MvxSubscription : IDisposable
    {
        Action _unsubscribe;
        public MvxSubscription(Action unsubscribe) { _unsubscribe = unsubscribe; }
        public void Dispose() { _unsubscribe?.Invoke(); _unsubscribe = null; }
    }

    public static class MvxWeakSubscriptionExtensions
    {
        public static IDisposable WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
        {
            // The handler is held strongly until Dispose; MvvmCross keeps only a weak reference to
            // the handler's target, so there an undisposed subscription does not keep the
            // subscriber alive.
            PropertyChangedEventHandler h = (s, e) => eventHandler(s, e);
            source.PropertyChanged += h;
            return new MvxSubscription(() => source.PropertyChanged -= h);
        }

        public static IDisposable WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
        {
            NotifyCollectionChangedEventHandler h = (s, e) => eventHandler(s, e);
            source.CollectionChanged += h;
            return new MvxSubscription(() => source.CollectionChanged -= h);
        }

        public static IDisposable WeakSubscribe(this ICommand source, EventHandler<EventArgs> eventHandler)
        {
            EventHandler h = (s, e) => eventHandler(s, e);
            source.CanExecuteChanged += h;
            return new MvxSubscription(() => source.CanExecuteChanged -= h);
        }
    }
}

namespace MvvmCross.Platforms.Android.WeakSubscription
{
    public static class MvxAndroidWeakSubscriptionExtensions
    {
        // Subscribes to the event of that name on the source (any delegate type with the (sender, args) shape).
        public static IDisposable WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler) where TSource : class
        {
            var info = source.GetType().GetEvent(eventName) ?? throw new ArgumentException("No event " + eventName + " on " + source.GetType().Name);
            var handler = info.EventHandlerType == eventHandler.GetType() ? eventHandler : Delegate.CreateDelegate(info.EventHandlerType, eventHandler.Target, eventHandler.Method);
            info.AddEventHandler(source, handler);
            return new MvvmCross.WeakSubscription.MvxSubscription(() => info.RemoveEventHandler(source, handler));
        }
    }
}
