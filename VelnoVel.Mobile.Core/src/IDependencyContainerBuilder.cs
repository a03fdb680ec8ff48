namespace VelnoVel.Mobile.Core
{
	using System;

	/// <summary>
	/// Registration side of the container, used by modules and by late registration through Mxp.IoC. Plain registrations
	/// give a new instance per resolve; the singleton ones share one instance.
	/// </summary>
	public interface IDependencyContainerBuilder
	{
		void LoadModule<T>() where T : IoCModuleBase, new();
		void LoadModule<T>(T module) where T : IoCModuleBase;

		void Register(Type @interface, Func<object> factory);
		void Register<T>(Func<IDependencyContext, T> factory);
		void Register<TInterface, TType>();
		void Register(Type @interface, Type type);

		void RegisterSelf<T>();
		void RegisterSelf(Type type);

		void RegisterByName<TInterface, TType>(string name);
		void RegisterByName(Type @interface, Type type, string name);

		void RegisterSingleton<TInterface, TType>();
		void RegisterSingleton<TInterface1, TInterface2, TType>();
		void RegisterSingleton<T>(Func<IDependencyContext, T> factory);
		void RegisterSingleton(Type @interface, Type type);

		void RegisterSingletonInstance<T>(T instance) where T : class;
		void RegisterSingletonInstance(Type @interface, object instance);
	}
}
