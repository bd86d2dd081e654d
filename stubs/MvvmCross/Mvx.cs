// Stand-in for the MvvmCross IoC container (Mvx), written from the app's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.Exceptions;

namespace MvvmCross.Platform
{
    /// <summary>
    /// A registration maps a type to a resolver; a new registration replaces the old one. Types are
    /// built by constructor injection, outside the lock, so a constructor may resolve on other threads.
    /// </summary>
    public static class Mvx
    {
        private static readonly object Gate = new object();
        private static readonly Dictionary<Type, Func<object>> Resolvers = new Dictionary<Type, Func<object>>();

        private static void Register(Type type, Func<object> resolver)
        {
            lock (Gate) Resolvers[type] = resolver;
        }

        private static Func<object> Resolver(Type type)
        {
            lock (Gate) return Resolvers.TryGetValue(type, out var resolver) ? resolver : null;
        }

        public static bool CanResolve(Type type) => Resolver(type) != null;

        public static T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public static object Resolve(Type type)
        {
            var resolver = Resolver(type) ?? throw new MvxException($"Failed to resolve type {type.FullName}");
            return resolver();
        }

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            var resolver = Resolver(typeof(T));
            resolved = (T)resolver?.Invoke();
            return resolver != null;
        }

        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterType(typeof(TInterface), typeof(TType));

        public static void RegisterType(Type tInterface, Type tType) => Register(tInterface, () => IocConstruct(tType));

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Register(typeof(TInterface), constructor);

        public static void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), theObject);

        public static void RegisterSingleton(Type tInterface, object theObject) => Register(tInterface, () => theObject);

        /// <summary>Builds TType at once, so its dependencies must already be registered.</summary>
        public static void ConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton<TInterface>(IocConstruct<TType>());

        public static T IocConstruct<T>() where T : class => (T)IocConstruct(typeof(T));

        /// <summary>Uses the public constructor with the most parameters that can all be resolved.</summary>
        public static object IocConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault() ?? throw new MvxException($"No constructor of {type.FullName} can be built from the registered types");
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(BindingFlags.DoNotWrapExceptions, null, arguments, null);
        }
    }
}
