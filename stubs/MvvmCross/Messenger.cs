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
        }
    }

    /// <summary>What Subscribe hands back; the callers keep it for as long as they listen.</summary>
    public sealed class MvxSubscriptionToken
    {
    }

    public interface IMvxMessenger
    {
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;

        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Delivers a published message synchronously, on the publisher's thread, to every live subscriber of
    /// exactly its type. A subscription does not keep the handler's object alive; once it is collected, the
    /// subscription is dropped.
    /// </summary>
    internal class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, List<Subscription>> _subscriptions = new Dictionary<Type, List<Subscription>>();

        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var list))
                {
                    list = new List<Subscription>();
                    _subscriptions[typeof(TMessage)] = list;
                }
                list.Add(new Subscription(deliveryAction));
            }
            return new MvxSubscriptionToken();
        }

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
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

        /// <summary>A static handler is held as it is; the object of any other through a weak reference.</summary>
        private sealed class Subscription
        {
            private readonly Delegate _strongAction;
            private readonly WeakReference _weakTarget;
            private readonly MethodInfo _method;
            private readonly Type _delegateType;

            public Subscription(Delegate action)
            {
                if (action.Target == null)
                {
                    _strongAction = action;
                }
                else
                {
                    _weakTarget = new WeakReference(action.Target);
                    _method = action.Method;
                    _delegateType = action.GetType();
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
