/*
 * Wraps Autofac. Initialize builds the container from the modules. Every later registration goes
 * through Update, which fills a separate small builder for that one change and merges it into the
 * live container under the lock. Resolve and IsRegistered calls read through an adapter over the
 * built container without taking the lock. Any member other than Initialize throws MxpException
 * until Initialize has run.
 */
using System;
using System.Collections.Generic;
using Autofac;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// The container behind Mxp.IoC. Initialize builds it from the given modules; every registration made afterwards
	/// (a module, a type, an instance) is added to the built container at once, and a later registration of a service
	/// replaces the earlier one for single resolves.
	/// </summary>
	public class IocContainer : IDependencyContext, IDependencyContainerBuilder
	{
		/// <summary>
		/// Guards the swap of _container and _context in Initialize and serialises the merges in
		/// Update, so two late registrations never update the container at once.
		/// </summary>
		private readonly object _syncRoot = new object();
		private IContainer _container;
		private AutofacContextAdapter _context;

		public void Initialize(IoCModuleBase[] modules)
		{
			// Modules load in array order, and for a service registered twice the later module's
			// registration wins.
			var builder = new AutofacContainerBuilder();
			foreach (var module in modules)
			{
				builder.LoadModule(module);
			}

			lock (_syncRoot)
			{
				// Calling Initialize again replaces the container and adapter outright, and
				// registrations made through Update on the old container are not carried over.
				_container = builder.Build();
				_context = new AutofacContextAdapter(_container);
			}
		}

		#region IDependencyContainerBuilder

		public void LoadModule<T>() where T : IoCModuleBase, new() => Update(b => b.LoadModule<T>());

		public void LoadModule<T>(T module) where T : IoCModuleBase => Update(b => b.LoadModule(module));

		public void Register(Type @interface, Func<object> factory) => Update(b => b.Register(@interface, factory));

		public void Register<T>(Func<IDependencyContext, T> factory) => Update(b => b.Register(factory));

		public void Register<TInterface, TType>() => Update(b => b.Register<TInterface, TType>());

		public void Register(Type @interface, Type type) => Update(b => b.Register(@interface, type));

		public void RegisterSelf<T>() => Update(b => b.RegisterSelf<T>());

		public void RegisterSelf(Type type) => Update(b => b.RegisterSelf(type));

		public void RegisterByName<TInterface, TType>(string name) => Update(b => b.RegisterByName<TInterface, TType>(name));

		public void RegisterByName(Type @interface, Type type, string name) => Update(b => b.RegisterByName(@interface, type, name));

		public void RegisterSingleton<TInterface, TType>() => Update(b => b.RegisterSingleton<TInterface, TType>());

		public void RegisterSingleton<TInterface1, TInterface2, TType>() => Update(b => b.RegisterSingleton<TInterface1, TInterface2, TType>());

		public void RegisterSingleton<T>(Func<IDependencyContext, T> factory) => Update(b => b.RegisterSingleton(factory));

		public void RegisterSingleton(Type @interface, Type type) => Update(b => b.RegisterSingleton(@interface, type));

		public void RegisterSingletonInstance<T>(T instance) where T : class => Update(b => b.RegisterSingletonInstance(instance));

		public void RegisterSingletonInstance(Type @interface, object instance) => Update(b => b.RegisterSingletonInstance(@interface, instance));

		#endregion

		#region IDependencyContext

		public bool IsRegistered<T>() => Context.IsRegistered<T>();

		public bool IsRegistered(Type type) => Context.IsRegistered(type);

		public T Resolve<T>() => Context.Resolve<T>();

		public T Resolve<T>(object parameter) => Context.Resolve<T>(parameter);

		public T Resolve<T>(params object[] parameters) => Context.Resolve<T>(parameters);

		public T Resolve<T>(IDictionary<string, object> parameters) => Context.Resolve<T>(parameters);

		public object Resolve(Type type) => Context.Resolve(type);

		public object Resolve(Type type, object parameter) => Context.Resolve(type, parameter);

		public object Resolve(Type type, params object[] parameters) => Context.Resolve(type, parameters);

		public object Resolve(Type type, IDictionary<string, object> parameters) => Context.Resolve(type, parameters);

		public T ResolveByKey<T>(object key) => Context.ResolveByKey<T>(key);

		public T ResolveByName<T>(string name) => Context.ResolveByName<T>(name);

		public bool TryResolve<T>(out T resolved) where T : class => Context.TryResolve(out resolved);

		public bool TryResolve(Type type, out object resolved) => Context.TryResolve(type, out resolved);

		public bool TryResolveByKey<T>(object key, out T resolved) where T : class => Context.TryResolveByKey(key, out resolved);

		public bool TryResolveByName<T>(string name, out T resolved) where T : class => Context.TryResolveByName(name, out resolved);

		#endregion

		public override string ToString() => Context.ToString();

		/// <summary>
		/// Resolve-side members read _context without the lock, so a resolve racing Initialize sees
		/// either the old adapter or the new one, or throws when neither exists yet.
		/// </summary>
		private AutofacContextAdapter Context => _context ?? throw new MxpException("Mxp.IoC has not been initialized");

		/// <summary>
		/// Each registration method passes a lambda that registers on a new builder, which is
		/// filled outside the lock; only the merge into _container is locked. For example,
		/// RegisterSingletonInstance(instance) of type T makes later Resolve&lt;T&gt; calls return
		/// that instance even when a module registered T before.
		/// </summary>
		private void Update(Action<AutofacContainerBuilder> register)
		{
			var builder = new AutofacContainerBuilder();
			register(builder);
			lock (_syncRoot)
			{
				// This checks _container rather than _context, but Initialize sets both together
				// inside the lock, so the two checks agree.
				if (_container == null)
				{
					throw new MxpException("Mxp.IoC has not been initialized");
				}
				builder.Update(_container);
			}
		}
	}
}
