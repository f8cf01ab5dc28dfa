// Stand-in for MvvmCross's default IoC container (MvvmCross.Platform.IoC.MvxSimpleIoCContainer):
// a dictionary of registrations (instance, lazy singleton, per-resolve factory) and constructor
// injection for IocConstruct.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.IoC
{
    /// <summary>
    /// Keeps a lock-guarded dictionary from each service type to a factory delegate, where a later
    /// registration of a type replaces the earlier one and Resolve runs the factory outside the
    /// lock. Initialize creates the one process-wide container under a separate static lock.
    /// IocConstruct tries public constructors from most to fewest parameters, takes the first whose
    /// parameters are all registered or have defaults, and resolves the registered ones.
    /// </summary>
    public class MvxSimpleIoCContainer : IMvxIoCProvider
    {
        private static readonly object InstanceGate = new object();
        private static MvxSimpleIoCContainer _instance;

        private readonly object _gate = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        protected MvxSimpleIoCContainer(MvxIocOptions options)
        {
            Options = options ?? new MvxIocOptions();
        }

        /// <summary>The process-wide container; null until Initialize is called.</summary>
        public static IMvxIoCProvider Instance
        {
            get { return _instance; }
        }

        public MvxIocOptions Options { get; private set; }

        /// <summary>
        /// Creates the process-wide container on the first call; later calls return that same
        /// container (with its registrations).
        /// </summary>
        public static IMvxIoCProvider Initialize(MvxIocOptions options = null)
        {
            lock (InstanceGate)
            {
                if (_instance == null)
                    _instance = new MvxSimpleIoCContainer(options);
                return _instance;
            }
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), instance);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            if (constructor == null)
                throw new ArgumentNullException(nameof(constructor));
            // Built once, on the first Resolve; a constructor that resolves its own type again
            // makes Lazy throw instead of recursing forever.
            var lazy = new Lazy<object>(() => constructor(), System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
            SetResolver(typeof(TInterface), () => lazy.Value);
        }

        public void RegisterSingleton(Type interfaceType, object instance)
        {
            if (interfaceType == null)
                throw new ArgumentNullException(nameof(interfaceType));
            if (instance != null && !interfaceType.IsInstanceOfType(instance))
                throw new ArgumentException(instance.GetType() + " is not a " + interfaceType, nameof(instance));
            SetResolver(interfaceType, () => instance);
        }

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            if (constructor == null)
                throw new ArgumentNullException(nameof(constructor));
            SetResolver(typeof(TInterface), () => constructor());
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        public T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        private void SetResolver(Type type, Func<object> resolver)
        {
            lock (_gate)
            {
                // A later registration of the same type replaces the earlier one.
                _resolvers[type] = resolver;
            }
        }

        private bool TryGetResolver(Type type, out Func<object> resolver)
        {
            lock (_gate)
            {
                return _resolvers.TryGetValue(type, out resolver);
            }
        }

        private object Resolve(Type type)
        {
            Func<object> resolver;
            // An unregistered type throws InvalidOperationException in this stub, whereas
            // MvvmCross throws its own MvxIoCResolveException.
            if (!TryGetResolver(type, out resolver))
                throw new InvalidOperationException("MvxSimpleIoCContainer: no registration for " + type.FullName);
            // Called outside the lock: a factory may resolve other services.
            return resolver();
        }

        private object IocConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new InvalidOperationException("MvxSimpleIoCContainer: cannot construct abstract type " + type.FullName);

            ConstructorInfo chosen = null;
            var missingByConstructor = new List<string>();
            foreach (var constructor in type.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                var missing = constructor.GetParameters()
                    .Where(p => !p.HasDefaultValue && !IsRegistered(p.ParameterType))
                    .Select(p => p.ParameterType.Name + " " + p.Name)
                    .ToList();
                if (missing.Count == 0)
                {
                    chosen = constructor;
                    break;
                }
                missingByConstructor.Add("(" + string.Join(", ", missing) + ")");
            }

            if (chosen == null)
                throw new InvalidOperationException("MvxSimpleIoCContainer: no constructor of " + type.FullName
                    + " can be satisfied; unregistered parameters: " + string.Join(" ", missingByConstructor));

            var arguments = chosen.GetParameters()
                .Select(p => IsRegistered(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                .ToArray();
            return chosen.Invoke(arguments);
        }

        private bool IsRegistered(Type type)
        {
            Func<object> unused;
            return TryGetResolver(type, out unused);
        }
    }
}
