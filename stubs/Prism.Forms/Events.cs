// Stand-in for the Prism.Forms package: the event aggregator and its publish/subscribe events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Common;

namespace Prism.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    /// <summary>
    /// Unlike Prism's token, which is IDisposable and unsubscribes when disposed, this one is only
    /// an identity that Unsubscribe compares by reference.
    /// </summary>
    public sealed class SubscriptionToken
    {
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    // One event object per event type.
    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                    _events[typeof(TEventType)] = existing = new TEventType();
                return (TEventType)existing;
            }
        }
    }

    // Subscribers are held strongly until they unsubscribe. PublisherThread handlers run inline and their
    // exceptions reach the publisher; UIThread handlers are posted to the main thread; BackgroundThread ones run on the pool.
    public abstract class EventBase
    {
        readonly List<(Delegate Action, ThreadOption Option, SubscriptionToken Token)> _subscriptions =
            new List<(Delegate Action, ThreadOption Option, SubscriptionToken Token)>();

        /// <summary>
        /// Prism keeps only a weak reference to a subscriber unless keepSubscriberReferenceAlive is
        /// true; this stub has no such option.
        /// </summary>
        protected SubscriptionToken Add(Delegate action, ThreadOption option)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            var token = new SubscriptionToken();
            lock (_subscriptions)
                _subscriptions.Add((action, option, token));
            return token;
        }

        // Delegates are equal when they have the same target and method.
        protected void Remove(Delegate action)
        {
            lock (_subscriptions)
            {
                var index = _subscriptions.FindIndex(subscription => Equals(subscription.Action, action));
                if (index >= 0)
                    _subscriptions.RemoveAt(index);
            }
        }

        public void Unsubscribe(SubscriptionToken token)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(subscription => ReferenceEquals(subscription.Token, token));
        }

        protected void Dispatch(Action<Delegate> invoke)
        {
            List<(Delegate Action, ThreadOption Option, SubscriptionToken Token)> subscriptions;
            lock (_subscriptions)
                subscriptions = _subscriptions.ToList();
            foreach (var subscription in subscriptions)
            {
                var action = subscription.Action;
                switch (subscription.Option)
                {
                    case ThreadOption.UIThread:
                        // Prism posts UIThread handlers through the SynchronizationContext the
                        // aggregator captured, and throws at Subscribe when there is none; here
                        // they go through MainThread.Post, which runs them inline when there is no
                        // Forms platform.
                        MainThread.Post(() => invoke(action));
                        break;
                    case ThreadOption.BackgroundThread:
                        Task.Run(() => invoke(action));
                        break;
                    default:
                        invoke(action);
                        break;
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        public SubscriptionToken Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return Add(action, threadOption);
        }

        public void Unsubscribe(Action action)
        {
            Remove(action);
        }

        public void Publish()
        {
            Dispatch(action => ((Action)action)());
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        public SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            return Add(action, threadOption);
        }

        public void Unsubscribe(Action<TPayload> action)
        {
            Remove(action);
        }

        public void Publish(TPayload payload)
        {
            Dispatch(action => ((Action<TPayload>)action)(payload));
        }
    }
}
