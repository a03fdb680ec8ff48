/*
 * Dependency container contract: checks registrations and resolves instances by generic type or
 * Type, optionally with parameters, a key or a name.
 */
namespace VelnoVel.Mobile.Core
{
	using System;
	using System.Collections.Generic;

	public interface IDependencyContext
    {
		bool IsRegistered<T>();
        bool IsRegistered(Type type);
		
		T Resolve<T>();
		T Resolve<T>(object parameter);
		T Resolve<T>(params object[] parameters);
        T Resolve<T>(IDictionary<string, object> parameters);
        
		object Resolve(Type type);
		object Resolve(Type type, object parameter);
		object Resolve(Type type, params object[] parameters);
        object Resolve(Type type, IDictionary<string, object> parameters);

		T ResolveByKey<T>(object key);
		T ResolveByName<T>(string name);

		/// <summary>
		/// Try variants return success as a bool and the instance through out; the generic ones
		/// require reference types.
		/// </summary>
		bool TryResolve<T>(out T resolved) where T : class;
		bool TryResolve(Type type, out object resolved);

		bool TryResolveByKey<T>(object key, out T resolved) where T : class;
		bool TryResolveByName<T>(string name, out T resolved) where T : class;
	}
}
