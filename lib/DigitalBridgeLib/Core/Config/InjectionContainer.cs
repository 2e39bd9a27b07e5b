using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using log4net;

namespace WelroLio.Core.Config
{
    /// <summary>
    /// The app's injection container: resolves an interface to the class that implements it in the app's assemblies
    /// (those that build on this library), creates it through its constructor with each parameter resolved the same way,
    /// and keeps one instance of each class marked <see cref="InjectedSingletonAttribute"/>.
    /// </summary>
    public static class InjectionContainer
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly object LockObject = new object();
        private static readonly Dictionary<Type, object> Singletons = new Dictionary<Type, object>();
        private static readonly Dictionary<Type, Type> ResolvedTypes = new Dictionary<Type, Type>();
        private static readonly Dictionary<Type, object> RegisteredInstances = new Dictionary<Type, object>();
        private static readonly HashSet<Type> UnloadableTypes = new HashSet<Type>();
        private static List<Type> _appTypes;

        public static T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        public static object GetInstance(Type type)
        {
            lock (LockObject)
            {
                return Resolve(type, new Stack<Type>());
            }
        }

        /// <summary>
        /// Creates a new instance of the class behind <typeparamref name="TInterface"/>, handing it <paramref name="arg"/>
        /// for the constructor parameter of type <typeparamref name="TArg"/>.
        /// </summary>
        public static TInterface GetInstanceWith<TInterface, TArg>(TArg arg)
        {
            lock (LockObject)
            {
                var concreteType = GetImplementationType(typeof(TInterface));
                return (TInterface)Create(concreteType, new Stack<Type>(), new KeyValuePair<Type, object>(typeof(TArg), arg));
            }
        }

        /// <summary>
        /// Has the container hand <paramref name="instance"/> for <typeparamref name="TInterface"/> until the next reset:
        /// what the user would answer through a window, where no window can be shown.
        /// </summary>
        public static void RegisterInstance<TInterface>(TInterface instance)
        {
            lock (LockObject)
            {
                RegisteredInstances[typeof(TInterface)] = instance;
            }
        }

        public static bool CanResolve(Type type)
        {
            lock (LockObject)
            {
                return FindImplementationType(type) != null;
            }
        }

        /// <summary>
        /// Drops every instance kept, so that the next request creates the app's objects anew.
        /// </summary>
        public static void Reset()
        {
            lock (LockObject)
            {
                foreach (var disposable in Singletons.Values.OfType<IDisposable>())
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (Exception ex)
                    {
                        Log.Warn("Error disposing an instance on reset.", ex);
                    }
                }
                Singletons.Clear();
                RegisteredInstances.Clear();
            }
        }

        private static object Resolve(Type type, Stack<Type> chain)
        {
            object registered;
            if (RegisteredInstances.TryGetValue(type, out registered))
                return registered;

            return Create(GetImplementationType(type), chain, null);
        }

        /// <summary>
        /// Resolves a constructor parameter. Where the platform lacks WPF (Mono), a class that needs it cannot be created:
        /// its consumers get none, so that everything that needs no window still runs.
        /// </summary>
        private static object ResolveParameter(Type type, Stack<Type> chain)
        {
            try
            {
                return Resolve(type, chain);
            }
            catch (TypeLoadException ex)
            {
                if (UnloadableTypes.Add(type))
                    Log.WarnFormat("{0} cannot be created on this platform ({1}); {2} gets none.", type.Name, ex.Message, chain.Peek().Name);
                return null;
            }
        }

        private static object Create(Type concreteType, Stack<Type> chain, KeyValuePair<Type, object>? arg)
        {
            bool isSingleton = arg == null && Attribute.IsDefined(concreteType, typeof(InjectedSingletonAttribute));

            object instance;
            if (isSingleton && Singletons.TryGetValue(concreteType, out instance))
                return instance;

            if (chain.Contains(concreteType))
                throw new InvalidOperationException(string.Format("Circular dependency while creating {0}: {1}", concreteType.Name,
                    string.Join(" <- ", chain.Select(t => t.Name))));

            var constructor = concreteType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException(string.Format("{0} has no public constructor.", concreteType.FullName));

            chain.Push(concreteType);
            try
            {
                var parameters = constructor.GetParameters().Select(p =>
                    arg != null && p.ParameterType.IsAssignableFrom(arg.Value.Key) ? arg.Value.Value : ResolveParameter(p.ParameterType, chain)).ToArray();
                instance = constructor.Invoke(parameters);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is TypeLoadException)
            {
                throw ex.InnerException;
            }
            catch (TargetInvocationException ex)
            {
                throw new InvalidOperationException(string.Format("Error creating {0}.", concreteType.FullName), ex.InnerException);
            }
            finally
            {
                chain.Pop();
            }

            if (isSingleton)
                Singletons[concreteType] = instance;

            return instance;
        }

        private static Type GetImplementationType(Type type)
        {
            var concreteType = FindImplementationType(type);
            if (concreteType == null && UnloadableTypes.Contains(type))
                throw new TypeLoadException(string.Format("The class that implements {0} needs assemblies this platform lacks.", type.FullName));
            if (concreteType == null)
                throw new InvalidOperationException(string.Format("No class implements {0}.", type.FullName));

            return concreteType;
        }

        private static Type FindImplementationType(Type type)
        {
            if (!type.IsInterface && !type.IsAbstract)
                return type;

            Type concreteType;
            if (ResolvedTypes.TryGetValue(type, out concreteType))
                return concreteType;

            var candidates = AppTypes.Where(t => Implements(t, type)).ToList();

            // Generic interfaces are served by the open generic class that implements them.
            if (candidates.Count == 0 && type.IsGenericType)
            {
                var genericDefinition = type.GetGenericTypeDefinition();
                candidates = AppTypes.Where(t => t.IsGenericTypeDefinition && t.GetGenericArguments().Length == type.GetGenericArguments().Length
                                                 && t.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericDefinition))
                                     .Select(t => t.MakeGenericType(type.GetGenericArguments())).ToList();
            }

            concreteType = candidates
                .OrderByDescending(t => t.GetCustomAttributes(typeof(ImplementsInjectionInterfaceAttribute), false)
                                         .Cast<ImplementsInjectionInterfaceAttribute>().Any(a => a.InterfaceType == type))
                .ThenBy(t => t.GetInterfaces().Length)
                .FirstOrDefault();

            if (concreteType != null)
                ResolvedTypes[type] = concreteType;

            return concreteType;
        }

        private static bool Implements(Type candidate, Type type)
        {
            try
            {
                return !candidate.IsGenericTypeDefinition && type.IsAssignableFrom(candidate);
            }
            catch (TypeLoadException)
            {
                // A class whose fields need assemblies this platform lacks (WPF under Mono) serves no one here.
                if (candidate.GetInterfaces().Contains(type))
                    UnloadableTypes.Add(type);
                return false;
            }
        }

        /// <summary>
        /// The public concrete classes of the app's assemblies: this library and every assembly beside it that builds on it.
        /// </summary>
        private static List<Type> AppTypes
        {
            get { return _appTypes ?? (_appTypes = LoadAppTypes()); }
        }

        private static List<Type> LoadAppTypes()
        {
            var thisAssembly = typeof(InjectionContainer).Assembly;
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var path in Directory.GetFiles(baseDir, "*.dll").Concat(Directory.GetFiles(baseDir, "*.exe")))
            {
                try
                {
                    var name = AssemblyName.GetAssemblyName(path);
                    if (AppDomain.CurrentDomain.GetAssemblies().All(a => a.GetName().Name != name.Name))
                        Assembly.Load(name);
                }
                catch (Exception)
                {
                    // not a loadable assembly: not one of the app's
                }
            }

            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic && (a == thisAssembly || a.GetReferencedAssemblies().Any(r => r.Name == thisAssembly.GetName().Name)))
                .SelectMany(GetLoadableTypes)
                .Where(t => t.IsClass && !t.IsAbstract && t.IsVisible)
                .ToList();
        }

        private static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that need assemblies this platform lacks (WPF under Mono) are left out.
                return ex.Types.Where(t => t != null);
            }
        }
    }
}
