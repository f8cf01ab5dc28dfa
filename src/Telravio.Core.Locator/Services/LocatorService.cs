/*
 * Wraps an Autofac container behind ILocator. The constructor keeps a supplied container or builds
 * an empty one. Each Register method fills a fresh ContainerBuilder and applies it to that same
 * container with Update, so registrations add up on the one shared instance. Resolve and
 * IsRegistered read the container directly, while CreateInstance resolves through a short-lived
 * child scope. Registrations must come before the resolves that depend on them.
 */
using System;
using System.Collections.Generic;
using Telravio.Core.MVVM;
using Autofac;

namespace Telravio.Core.Locator.Services
{
    // Do not change internal. See LocatorFactory
    internal class LocatorService : ILocator
    {
        private readonly IContainer _container;

        public LocatorService(IContainer container)
        {
            _container = container;
            // A null container means none was supplied; an empty one is built so that later Update
            // calls always have a target.
            if (_container != null)
                return;

            var builder = new ContainerBuilder();
            _container = builder.Build();
        }

        public T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        public void Register<TService>(TService instance) where TService : class
        {
            var builder = CreateContainerBuilder();
            builder.RegisterInstance(instance);
            builder.Update(_container);
        }

        private static ContainerBuilder CreateContainerBuilder()
        {
            return new ContainerBuilder();
        }

        public void Register<TImplementer, TInterface>() where TImplementer : class
        {
            var builder = CreateContainerBuilder();
            // SingleInstance makes every Resolve of TInterface return the same object.
            builder.RegisterType<TImplementer>().As<TInterface>().SingleInstance();
            builder.Update(_container);
        }

        public void RegisterMultiple(IDictionary<Type, Type> mappingsToRegister)
        {
            var builder = CreateContainerBuilder();

            foreach (var keyValuePair in mappingsToRegister)
            {
                // The key is the implementing type and the value the service type; a null value
                // registers the type only as itself.
                var implementer = keyValuePair.Key;
                var interfaceToRegister = keyValuePair.Value;

                var registration = builder.RegisterTypes(implementer).SingleInstance();

                if (interfaceToRegister != null)
                {
                    registration.As(interfaceToRegister);
                }
            }
            builder.Update(_container);
        }

        public TService CreateInstance<TService>() where TService : class
        {
            // The child scope is disposed as soon as the resolved object is returned, so the
            // caller holds an object whose scope has already ended.
            using (var scope = _container.BeginLifetimeScope())
            {
                return scope.Resolve<TService>();
            }
        }

        public void Register<TService>() where TService : class
        {
            var builder = CreateContainerBuilder();
            builder.RegisterType<TService>().SingleInstance();
            builder.Update(_container);
        }

        public bool IsRegistered<TInterface>() where TInterface : class
        {
            return _container.IsRegistered<TInterface>();
        }
    }
}
