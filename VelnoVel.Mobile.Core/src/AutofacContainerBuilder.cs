/*
 * Wraps an Autofac ContainerBuilder behind IDependencyContainerBuilder, turning each registration
 * call into Autofac's fluent registration. Generic overloads forward to their Type-based
 * counterparts through the interface, and factories receive an AutofacContextAdapter over the
 * resolving component context. Registrations collect in Builder until the internal Build creates
 * the container, or until Update applies them to an existing one.
 */
using System;
using Autofac;
using Autofac.Core;


namespace VelnoVel.Mobile.Core
{
	public class AutofacContainerBuilder : IDependencyContainerBuilder
	{
		internal AutofacContainerBuilder(ContainerBuilder builder) => Builder = builder;

		public AutofacContainerBuilder() => Builder = new ContainerBuilder();

		public void LoadModule<T>() where T : IoCModuleBase, new() =>
				Builder.RegisterModule(new AutofacModuleAdapter(new T()));

		public void LoadModule<T>(T module) where T : IoCModuleBase =>
			Builder.RegisterModule(new AutofacModuleAdapter(module));

		/// <summary>
		/// Unlike the Func&lt;IDependencyContext, T&gt; overloads, this factory gets no context,
		/// and the service is exposed only under the interface, not as itself.
		/// </summary>
		public void Register(Type @interface, Func<object> factory) =>
			Builder.Register(c => factory()).As(@interface);

		public void Register<T>(Func<IDependencyContext, T> factory) =>
			Builder.Register(c => factory(new AutofacContextAdapter(c))).As<T>();

		public void RegisterSelf<T>() => (this as IDependencyContainerBuilder).RegisterSelf(typeof(T));

		public void RegisterSelf(Type type) => Builder.RegisterType(type).AsSelf();

		public void RegisterByName<TInterface, TType>(string name) =>
			(this as IDependencyContainerBuilder).RegisterByName(typeof(TInterface), typeof(TType), name);

		/// <summary>
		/// The registration is keyed by name, so resolving it needs both the key and the interface.
		/// </summary>
		public void RegisterByName(Type @interface, Type type, string name) =>
			Builder.RegisterType(type).Keyed(name, @interface);

		public void Register<TInterface, TType>() =>
			(this as IDependencyContainerBuilder).Register(typeof(TInterface), typeof(TType));

		/// <summary>
		/// Exposes the type both as the interface and as itself, so either can be resolved; with no
		/// lifetime set, each resolution yields a new instance.
		/// </summary>
		public void Register(Type @interface, Type type) =>
			Builder.RegisterType(type).As(@interface).AsSelf();

		public void RegisterSingleton<TInterface, TType>() =>
			(this as IDependencyContainerBuilder).RegisterSingleton(typeof(TInterface), typeof(TType));

		/// <summary>
		/// One shared instance serves both interfaces and the concrete type.
		/// </summary>
		public void RegisterSingleton<TInterface1, TInterface2, TType>() =>
			Builder.RegisterType<TType>().As<TInterface1>().As<TInterface2>().AsSelf().SingleInstance();

		public void RegisterSingleton<T>(Func<IDependencyContext, T> factory) =>
			Builder.Register(c => factory(new AutofacContextAdapter(c))).As<T>().SingleInstance();

		public void RegisterSingleton(Type @interface, Type type) =>
			Builder.RegisterType(type).As(@interface).AsSelf().SingleInstance();

		public void RegisterSingletonInstance<T>(T instance) where T : class =>
			Builder.RegisterInstance(instance).As<T>().AsSelf().SingleInstance();

		public void RegisterSingletonInstance(Type @interface, object instance) =>
			Builder.RegisterInstance(instance).As(@interface).AsSelf().SingleInstance();

		ContainerBuilder Builder { get; set; }

		internal IContainer Build() => Builder.Build();

		internal void RegisterSingleton(Type @interface, Func<object> factory) =>
			Builder.Register(c => factory()).As(@interface).AsSelf().SingleInstance();

		internal void Update(IContainer container) => Builder.Update(container);
	}
}
