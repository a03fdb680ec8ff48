// Stands in for MvvmCross 6: Mvx, the static entry to the installed IoC provider, and MvxSingleton.
using System;
using MvvmCross.IoC;

namespace MvvmCross
{
    public static class Mvx
    {
        /// <summary>
        /// The provider installed last (an IMvxIoCProvider that derives from MvxSingleton installs itself when created).
        /// </summary>
        public static IMvxIoCProvider IoCProvider => MvxSingleton<IMvxIoCProvider>.Instance;
    }

    /// <summary>
    /// Creating an instance makes it the process-wide instance of TInterface; a later instance replaces an earlier one.
    /// </summary>
    public abstract class MvxSingleton<TInterface> where TInterface : class
    {
        protected MvxSingleton()
        {
            Instance = this as TInterface ?? throw new InvalidOperationException(GetType().Name + " does not implement " + typeof(TInterface).Name);
        }

        public static TInterface Instance { get; private set; }
    }
}
