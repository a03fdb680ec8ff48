// Stands in for MvvmCross 6: MvvmCross.Core settings and MvvmCross.Base singleton cache, main-thread dispatchers.
using System;
using System.Threading.Tasks;
using MvvmCross.Core;

namespace MvvmCross.Core
{
    public interface IMvxSettings
    {
    }

    public class MvxSettings : IMvxSettings
    {
    }
}

namespace MvvmCross.Base
{
    /// <summary>
    /// Holds the settings registered with the IoC provider; Initialize must run after IMvxSettings is registered.
    /// </summary>
    public class MvxSingletonCache : MvxSingleton<MvxSingletonCache>
    {
        private MvxSingletonCache(IMvxSettings settings)
        {
            Settings = settings;
        }

        public IMvxSettings Settings { get; }

        public static MvxSingletonCache Initialize()
        {
            if (Mvx.IoCProvider == null)
                throw new InvalidOperationException("The IoC provider must be installed before MvxSingletonCache.Initialize");
            return new MvxSingletonCache(Mvx.IoCProvider.Resolve<IMvxSettings>());
        }
    }

    public interface IMvxMainThreadDispatcher
    {
        bool IsOnMainThread { get; }

        /// <summary>
        /// Runs the action on the main thread; with maskExceptions an exception from it is logged, not rethrown.
        /// </summary>
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    public interface IMvxMainThreadAsyncDispatcher
    {
        Task ExecuteOnMainThreadAsync(Action action, bool maskExceptions = true);
    }
}
