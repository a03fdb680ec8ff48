using System;
using System.Collections.Generic;
using MvvmCross;
using MvvmCross.IoC;

namespace VelnoVel.Mobile.Core
{
	/// <summary>
	/// Serves MvvmCross's IoC provider from Mxp.IoC, so MvvmCross code and the app share one container. Creating it
	/// installs it as Mvx.IoCProvider.
	/// </summary>
	public class MvxIoCAdapter : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
	{
		private readonly IocContainer _container;
		private readonly Dictionary<Type, List<Action<object>>> _callbacks = new Dictionary<Type, List<Action<object>>>();

		private MvxIoCAdapter(IocContainer container)
		{
			_container = container ?? throw new ArgumentNullException(nameof(container));
		}

		public static IMvxIoCProvider Initialize(IocContainer container)
		{
			return new MvxIoCAdapter(container);
		}

		public bool CanResolve<T>() where T : class => _container.IsRegistered<T>();

		public T Resolve<T>() where T : class => _container.Resolve<T>();

		public bool TryResolve<T>(out T resolved) where T : class => _container.TryResolve(out resolved);

		/// <summary>
		/// Registers the instance and then runs, once each, the callbacks waiting for TInterface.
		/// </summary>
		public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
		{
			_container.RegisterSingletonInstance(theObject);

			List<Action<object>> waiting;
			lock (_callbacks)
			{
				if (_callbacks.TryGetValue(typeof(TInterface), out waiting))
				{
					_callbacks.Remove(typeof(TInterface));
				}
			}

			if (waiting != null)
			{
				foreach (var callback in waiting)
				{
					callback(theObject);
				}
			}
		}

		public void CallbackWhenRegistered<T>(Action<T> action) where T : class
		{
			if (_container.TryResolve(out T registered))
			{
				action(registered);
				return;
			}

			lock (_callbacks)
			{
				if (!_callbacks.TryGetValue(typeof(T), out var waiting))
				{
					_callbacks[typeof(T)] = waiting = new List<Action<object>>();
				}
				waiting.Add(instance => action((T)instance));
			}
		}
	}
}
