// Stand-in for MvvmCross (not served here): the static Mvx.IoCProvider, the IoC container with constructor
// injection and lazy singletons, and the CreatableTypes() registration extensions. Own code, written from the callers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;

namespace MvvmCross
{
    /// <summary>The process-wide container, made with the core services registered (navigation, messenger, console log).</summary>
    public static class Mvx
    {
        internal static readonly MvxIoCContainer Container = CreateContainer();

        public static IMvxIoCProvider IoCProvider => Container;

        private static MvxIoCContainer CreateContainer()
        {
            var container = new MvxIoCContainer();
            container.RegisterSingleton<IMvxLogProvider>(new MvxConsoleLogProvider());
            container.RegisterSingleton<IMvxNavigationService>(new MvxNavigationService());
            container.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            return container;
        }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;

        bool TryResolve<T>(out T resolved) where T : class;

        /// <summary>Every resolve returns this instance.</summary>
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        /// <summary>The first resolve calls theConstructor; every resolve returns that instance (a call that throws is tried again).</summary>
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        /// <summary>Every resolve constructs a new TTo, its constructor parameters resolved from the container.</summary>
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
    }

    internal class MvxIoCContainer : IMvxIoCProvider
    {
        private readonly ConcurrentDictionary<Type, Func<object>> _resolvers = new ConcurrentDictionary<Type, Func<object>>();

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var registered = _resolvers.TryGetValue(typeof(T), out var resolver);
            resolved = registered ? (T)resolver() : null;
            return registered;
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            Register(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            var instance = new Lazy<TInterface>(theConstructor, LazyThreadSafetyMode.PublicationOnly);
            Register(typeof(TInterface), () => instance.Value);
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        /// <summary>
        /// Constructs the type through its public constructor with the most parameters that can all be
        /// resolved, passing the resolved instances.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => _resolvers.ContainsKey(p.ParameterType)));
            if (constructor == null)
            {
                throw new InvalidOperationException($"No public constructor of {type.FullName} has parameters that are all registered");
            }
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        public void Register(Type type, Func<object> resolver)
        {
            _resolvers[type] = resolver;
        }

        private object Resolve(Type type)
        {
            if (!_resolvers.TryGetValue(type, out var resolver))
            {
                throw new InvalidOperationException($"Nothing is registered for {type.FullName}");
            }
            return resolver();
        }
    }

    /// <summary>The chain MvxApplication.CreatableTypes().EndingWith(..).AsInterfaces().RegisterAsLazySingleton().</summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<(Type ImplementationType, Type[] ServiceTypes)> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => (t, t.GetInterfaces()));
        }

        /// <summary>
        /// Registers each type under each of its interfaces; one instance a type, constructed with injection on
        /// the first resolve of any of them (a construction that throws is tried again on the next resolve).
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<(Type ImplementationType, Type[] ServiceTypes)> registrations)
        {
            foreach (var registration in registrations)
            {
                var instance = new Lazy<object>(() => Mvx.Container.IoCConstruct(registration.ImplementationType), LazyThreadSafetyMode.PublicationOnly);
                foreach (var serviceType in registration.ServiceTypes)
                {
                    Mvx.Container.Register(serviceType, () => instance.Value);
                }
            }
        }
    }
}
