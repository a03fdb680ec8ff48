// Stands in for MvvmCross 6: MvvmCross.Plugin.Messenger (messages, subscription tokens and the messenger hub).
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Base;
using MvvmCross.Logging;

namespace MvvmCross.Plugin.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
            Sender = sender ?? throw new ArgumentNullException(nameof(sender));
        }

        public object Sender { get; }
    }

    /// <summary>
    /// Disposing the token ends the subscription it was returned for.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private Action _disposeMe;

        public MvxSubscriptionToken(Guid id, Action disposeMe)
        {
            Id = id;
            _disposeMe = disposeMe;
        }

        public Guid Id { get; }

        public void Dispose()
        {
            var action = _disposeMe;
            _disposeMe = null;
            action?.Invoke();
        }
    }

    /// <summary>
    /// This interface lacks SubscribeOnThreadPoolThread and the subscription-counting and purge
    /// members that MvvmCross's IMvxMessenger declares.
    /// </summary>
    public interface IMvxMessenger
    {
        /// <summary>
        /// Unlike MvvmCross, this stub takes no reference-kind or tag argument. In MvvmCross these
        /// are optional parameters, and the default weak reference makes a subscription lapse once
        /// nothing references its token.
        /// </summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        /// <summary>
        /// Delivers through the registered IMvxMainThreadDispatcher, or on the publishing thread when there is none.
        /// </summary>
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Subscriptions are held by strong reference until unsubscribed or their token is disposed; publishing is synchronous
    /// and reaches the subscribers of the message's own type.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Action<MvxMessage>>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Action<MvxMessage>>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            return Add<TMessage>(message => deliveryAction((TMessage)message));
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
                throw new ArgumentNullException(nameof(deliveryAction));
            return Add<TMessage>(message =>
            {
                IMvxMainThreadDispatcher dispatcher = null;
                if (Mvx.IoCProvider != null && Mvx.IoCProvider.TryResolve(out dispatcher) && !dispatcher.IsOnMainThread)
                    dispatcher.RequestMainThreadAction(() => deliveryAction((TMessage)message));
                else
                    deliveryAction((TMessage)message);
            });
        }

        public void Unsubscribe<TMessage>(MvxSubscriptionToken subscriptionId) where TMessage : MvxMessage
        {
            if (subscriptionId != null)
                Remove(typeof(TMessage), subscriptionId.Id);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            List<Action<MvxMessage>> receivers;
            lock (_lock)
            {
                receivers = _subscriptions.TryGetValue(message.GetType(), out var byId)
                    ? byId.Values.ToList()
                    : new List<Action<MvxMessage>>();
            }
            MvxLog.Write(MvxLogLevel.Trace, null, "Publishing {0} to {1} subscriber(s)", message.GetType().Name, receivers.Count);
            foreach (var receiver in receivers)
                receiver(message);
        }

        private MvxSubscriptionToken Add<TMessage>(Action<MvxMessage> action)
        {
            var id = Guid.NewGuid();
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                    _subscriptions[typeof(TMessage)] = byId = new Dictionary<Guid, Action<MvxMessage>>();
                byId[id] = action;
            }
            return new MvxSubscriptionToken(id, () => Remove(typeof(TMessage), id));
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var byId))
                    byId.Remove(id);
            }
        }
    }
}
