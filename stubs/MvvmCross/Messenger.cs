// Stand-in for the MvvmCross Messenger plugin, written from the app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender)
        {
        }
    }

    /// <summary>Holds the subscription's handler alive; Dispose unsubscribes (a second Dispose does nothing).</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Delegate _handler;
        private Action _unsubscribe;

        internal MvxSubscriptionToken(Delegate handler, Action unsubscribe)
        {
            _handler = handler;
            _unsubscribe = unsubscribe;
        }

        public void Dispose() => Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Handlers are held weakly (only their token keeps them) and get the messages published with
    /// exactly their type, in subscription order. Subscribe delivers on the publisher's thread,
    /// SubscribeOnMainThread through the main-thread dispatcher (inline without one), with exceptions
    /// passed on to the dispatcher unmasked.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private sealed class Subscription
        {
            public WeakReference<Delegate> Handler;
            public bool OnMainThread;
            public volatile bool Removed;
        }

        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(typeof(TMessage), deliveryAction, false);

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
            => Add(typeof(TMessage), deliveryAction, true);

        private MvxSubscriptionToken Add(Type messageType, Delegate handler, bool onMainThread)
        {
            var subscription = new Subscription { Handler = new WeakReference<Delegate>(handler), OnMainThread = onMainThread };
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(messageType, out var list))
                    _subscriptions[messageType] = list = new List<Subscription>();
                list.Add(subscription);
            }
            return new MvxSubscriptionToken(handler, () =>
            {
                subscription.Removed = true;
                lock (_subscriptions) _subscriptions[messageType].Remove(subscription);
            });
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Subscription> live;
            lock (_subscriptions)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                    return;
                list.RemoveAll(s => !s.Handler.TryGetTarget(out _));
                live = list.ToList();
            }
            foreach (var subscription in live)
            {
                if (!subscription.Handler.TryGetTarget(out var handler))
                    continue;
                var action = (Action<TMessage>)handler;
                if (subscription.OnMainThread)
                    MvxMainThread.Run(() => { if (!subscription.Removed) action(message); }, false);
                else
                    action(message);
            }
        }
    }

    /// <summary>Each load registers a new hub as IMvxMessenger, so a new start of the app begins with no subscriptions.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        public void EnsureLoaded() => Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
    }
}
