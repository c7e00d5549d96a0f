// Stand-in for MvvmCross (not served here): the static Mvx.IoCProvider, the IoC container with constructor
// injection and lazy singletons, and the CreatableTypes() registration extensions. Own code, written from the callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace MvvmCross
{
    /// <summary>
    /// The process-wide container. It is made on first use with the core services registered
    /// (view model loader, navigation, messenger, console log), so it is never null.
    /// </summary>
    public static class Mvx
    {
        private static readonly Lazy<IMvxIoCProvider> _ioCProvider = new Lazy<IMvxIoCProvider>(CreateIoCProvider);

        public static IMvxIoCProvider IoCProvider => _ioCProvider.Value;

        private static IMvxIoCProvider CreateIoCProvider()
        {
            var container = new MvxIoCContainer();
            container.RegisterSingleton<IMvxIoCProvider>(container);
            container.RegisterSingleton<IMvxLogProvider>(new MvxConsoleLogProvider());
            container.RegisterSingleton<IMvxViewModelLoader>(() => container.IoCConstruct(typeof(MvxViewModelLoader)) as IMvxViewModelLoader);
            container.RegisterSingleton<IMvxNavigationService>(() => container.IoCConstruct(typeof(MvxNavigationService)) as IMvxNavigationService);
            container.RegisterSingleton<IMvxMessenger>(() => new MvxMessengerHub());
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

        /// <summary>The factory runs once, on the first resolve; later resolves return the same instance.</summary>
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;

        void RegisterSingleton(Type interfaceType, Func<object> theConstructor);

        /// <summary>Every resolve constructs a new TTo, its constructor parameters resolved from the container.</summary>
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;

        /// <summary>
        /// Constructs the type through its public constructor with the most parameters that can all be
        /// resolved, passing the resolved instances.
        /// </summary>
        object IoCConstruct(Type type);
    }

    public class MvxIoCContainer : IMvxIoCProvider
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            if (!CanResolve(typeof(T)))
            {
                resolved = null;
                return false;
            }
            resolved = Resolve<T>();
            return true;
        }

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
        {
            Register(typeof(TInterface), () => theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), () => theConstructor());
        }

        public void RegisterSingleton(Type interfaceType, Func<object> theConstructor)
        {
            Register(interfaceType, CreateOnce(theConstructor));
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
        {
            Register(typeof(TFrom), () => IoCConstruct(typeof(TTo)));
        }

        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p.ParameterType)));
            if (constructor == null)
            {
                throw new InvalidOperationException($"No public constructor of {type.FullName} has parameters that are all registered");
            }
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }

        private object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_lock)
            {
                if (!_resolvers.TryGetValue(type, out resolver))
                {
                    throw new InvalidOperationException($"Nothing is registered for {type.FullName}");
                }
            }
            return resolver();
        }

        private bool CanResolve(Type type)
        {
            lock (_lock)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        /// <summary>
        /// Runs the factory on the first call only and hands out its result from then on; a factory that
        /// throws is tried again on the next call.
        /// </summary>
        internal static Func<object> CreateOnce(Func<object> factory)
        {
            var gate = new object();
            var created = false;
            object instance = null;
            return () =>
            {
                lock (gate)
                {
                    if (!created)
                    {
                        instance = factory();
                        created = true;
                    }
                    return instance;
                }
            };
        }

        private void Register(Type type, Func<object> resolver)
        {
            lock (_lock)
            {
                _resolvers[type] = resolver;
            }
        }
    }

    /// <summary>A creatable type and the interfaces it is registered under.</summary>
    public class MvxTypeRegistration
    {
        public MvxTypeRegistration(Type implementationType, IEnumerable<Type> serviceTypes)
        {
            ImplementationType = implementationType;
            ServiceTypes = serviceTypes.ToList();
        }

        public Type ImplementationType { get; }

        public IReadOnlyList<Type> ServiceTypes { get; }
    }

    /// <summary>The chain MvxApplication.CreatableTypes().EndingWith(..).AsInterfaces().RegisterAsLazySingleton().</summary>
    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
        {
            return types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));
        }

        public static IEnumerable<MvxTypeRegistration> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new MvxTypeRegistration(t, t.GetInterfaces()));
        }

        /// <summary>
        /// Registers each type under each of its interfaces; one instance a type, constructed with
        /// injection on the first resolve of any of them.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<MvxTypeRegistration> registrations)
        {
            foreach (var registration in registrations)
            {
                var implementationType = registration.ImplementationType;
                var instance = MvxIoCContainer.CreateOnce(() => Mvx.IoCProvider.IoCConstruct(implementationType));
                foreach (var serviceType in registration.ServiceTypes)
                {
                    Mvx.IoCProvider.RegisterSingleton(serviceType, instance);
                }
            }
        }

        /// <summary>The concrete classes of the assembly that have a public constructor.</summary>
        internal static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && t.GetConstructors().Length > 0);
        }
    }
}
