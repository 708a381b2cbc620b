// Stand-in for Prism's event aggregator (Prism.Core is not served by the registry): loosely
// coupled publish and subscribe between view models.
namespace Prism.Events
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Where a subscriber is called.
    /// </summary>
    public enum ThreadOption
    {
        /// <summary>On the thread that publishes.</summary>
        PublisherThread,

        /// <summary>Posted to the context the aggregator was made on, the UI thread.</summary>
        UIThread,
    }

    /// <summary>
    /// Hands out one instance of each event type.
    /// </summary>
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Base of every aggregated event.
    /// </summary>
    public abstract class EventBase
    {
        /// <summary>
        /// The context that UIThread subscribers are called on; null calls them directly.
        /// </summary>
        public SynchronizationContext SynchronizationContext { get; set; }
    }

    /// <summary>
    /// An event with a payload of type <typeparamref name="TPayload"/>.
    /// </summary>
    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<(Action<TPayload> Action, ThreadOption ThreadOption)> subscriptions = new List<(Action<TPayload>, ThreadOption)>();

        /// <summary>
        /// Calls every subscriber with the payload, each on the thread it asked for.
        /// </summary>
        public void Publish(TPayload payload)
        {
            (Action<TPayload> Action, ThreadOption ThreadOption)[] current;
            lock (this.subscriptions)
            {
                current = this.subscriptions.ToArray();
            }

            foreach (var subscription in current)
            {
                if (subscription.ThreadOption == ThreadOption.UIThread && this.SynchronizationContext != null && this.SynchronizationContext != SynchronizationContext.Current)
                {
                    this.SynchronizationContext.Post(_ => subscription.Action(payload), null);
                }
                else
                {
                    subscription.Action(payload);
                }
            }
        }

        /// <summary>
        /// Adds a subscriber.
        /// </summary>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread)
        {
            lock (this.subscriptions)
            {
                this.subscriptions.Add((action, threadOption));
            }
        }
    }

    /// <summary>
    /// Keeps one instance of each event type, made on first request.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();

        /// <summary>
        /// Captured at construction: the application makes the aggregator on its UI thread.
        /// </summary>
        private readonly SynchronizationContext synchronizationContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (this.events)
            {
                if (!this.events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { SynchronizationContext = this.synchronizationContext };
                    this.events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }
}
