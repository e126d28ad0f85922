// Stand-in for the Prism.Forms package: the container interfaces and their generic helpers.
using System;
using Xamarin.Forms;
using Prism.Mvvm;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterInstance(Type type, object instance);
    }

    public interface IContainerProvider
    {
        // Each (Type, Instance) pair replaces that dependency while this object graph is built.
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
        object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }

    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance)
        {
            return registry.RegisterInstance(typeof(T), instance);
        }

        // Pages are kept as named registrations of object; navigation resolves them by that name.
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry registry, string name = null) where TView : Page
        {
            // Only a null name falls back to the type's name here; Prism also does so for an empty
            // or whitespace name, and it records the name and type in its page navigation
            // registry.
            return registry.Register(typeof(object), typeof(TView), name ?? typeof(TView).Name);
        }

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry registry, string name = null)
            where TView : Page
            where TViewModel : class
        {
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
            return registry.RegisterForNavigation<TView>(name);
        }
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }
}
