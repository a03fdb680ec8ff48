// Stands in for MvvmCross 6: MvvmCross.IoC.IMvxIoCProvider (the members MvvmCross code and its callers use).
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        T Resolve<T>() where T : class;
        bool TryResolve<T>(out T resolved) where T : class;
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;

        /// <summary>
        /// Runs the action with the registered instance as soon as TInterface is registered, or at once if it already is.
        /// </summary>
        void CallbackWhenRegistered<T>(Action<T> action) where T : class;
    }
}
