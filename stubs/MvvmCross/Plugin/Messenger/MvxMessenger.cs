// Stands in for MvvmCross.Plugin.Messenger: the publish/subscribe messenger with subscription tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Base;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        public object Sender { get; private set; }
        protected MvxMessage(object sender) { Sender = sender ?? throw new ArgumentNullException(nameof(sender)); }
    }

    public enum MvxReference
    {
        Weak,
        Strong
    }

    public sealed class MvxSubscriptionToken : IDisposable
    {
        readonly Action _dispose;
        public MvxSubscriptionToken(Guid id, Action dispose) { Id = id; _dispose = dispose; }
        public Guid Id { get; }
        public void Dispose() => _dispose?.Invoke();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage;
        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;
        bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    // Subscriptions last until their token is disposed or unsubscribed; delivery goes to every subscriber of the message's type or a base type.
    public class MvxMessengerHub : IMvxMessenger
    {
        readonly List<(Guid Id, Type Type, Action<MvxMessage> Deliver)> _subscriptions = new List<(Guid, Type, Action<MvxMessage>)>();

        MvxSubscriptionToken Add<TMessage>(Action<TMessage> action, bool onMainThread) where TMessage : MvxMessage
        {
            var id = Guid.NewGuid();
            Action<MvxMessage> deliver = m => action((TMessage)m);
            if (onMainThread)
                deliver = m => MvxMainThreadDispatcher.Instance.RequestMainThreadAction(() => action((TMessage)m));
            lock (_subscriptions) _subscriptions.Add((id, typeof(TMessage), deliver));
            return new MvxSubscriptionToken(id, () => Remove(id));
        }

        void Remove(Guid id) { lock (_subscriptions) _subscriptions.RemoveAll(s => s.Id == id); }

        /// <summary>
        /// The reference and tag arguments are ignored here, so every subscription holds its action
        /// strongly until the token is disposed or unsubscribed. MvvmCross keeps weak subscriptions
        /// only through a weak reference, so they can end once the token is garbage collected.
        /// </summary>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, false);
        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null) where TMessage : MvxMessage
            => Add(deliveryAction, true);
        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage => Remove(mvxSubscriptionId.Id);
        public bool HasSubscriptionsFor<TMessage>() where TMessage : MvxMessage { lock (_subscriptions) return _subscriptions.Any(s => s.Type == typeof(TMessage)); }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> targets;
            lock (_subscriptions) targets = _subscriptions.Where(s => s.Type.IsInstanceOfType(message)).Select(s => s.Deliver).ToList();
            foreach (var deliver in targets)
                deliver(message);
        }
    }
}
