// Stand-in for MvvmCross.Plugin.Messenger (not served here): messages, subscription tokens and the hub that
// delivers to live subscribers. Own code, written from the callers.
using System;
using System.Collections.Generic;
using System.Reflection;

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

    /// <summary>Weak: the subscription does not keep the handler's object alive (the default). Strong: it does.</summary>
    public enum MvxReference
    {
        Weak,
        Strong
    }

    /// <summary>Disposing the token ends the subscription.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;

        internal MvxSubscriptionToken(Action unsubscribe)
        {
            _unsubscribe = unsubscribe;
        }

        public void Dispose()
        {
            _unsubscribe();
        }
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Delivers a published message synchronously, on the publisher's thread, to every live subscriber of
    /// exactly its type. A weak subscription whose handler object has been collected is dropped.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak) where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }
            var subscription = new Subscription(deliveryAction, reference == MvxReference.Weak && deliveryAction.Target != null);
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    list = new List<Subscription>();
                    _subscriptions[typeof(TMessage)] = list;
                }
                list.Add(subscription);
            }
            return new MvxSubscriptionToken(() =>
            {
                lock (_lock)
                {
                    _subscriptions[typeof(TMessage)].Remove(subscription);
                }
            });
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }
            Subscription[] subscriptions;
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    return;
                }
                list.RemoveAll(s => !s.IsAlive);
                subscriptions = list.ToArray();
            }
            foreach (var subscription in subscriptions)
            {
                (subscription.GetAction() as Action<TMessage>)?.Invoke(message);
            }
        }

        private sealed class Subscription
        {
            private readonly Delegate _strongAction;
            private readonly WeakReference _weakTarget;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action, bool weak)
            {
                if (weak)
                {
                    _weakTarget = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
                }
                else
                {
                    _strongAction = action;
                }
            }

            public bool IsAlive => _strongAction != null || _weakTarget.IsAlive;

            /// <summary>The handler bound to its object, or null when the object is gone.</summary>
            public Delegate GetAction()
            {
                if (_strongAction != null)
                {
                    return _strongAction;
                }
                var target = _weakTarget.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
