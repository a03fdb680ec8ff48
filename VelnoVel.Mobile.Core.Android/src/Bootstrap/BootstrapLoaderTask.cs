using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace VelnoVel.Mobile.Core.Bootstrap
{
    /// <summary>
    /// Brings the app up off the main thread: creates the registered bootstrapper with the application context and
    /// runs Initialize and InitializeUI (the bootstrapper reports 10, 20, 50 and 70 as it goes); progress and the
    /// outcome reach the listener on the main thread.
    /// </summary>
    public class BootstrapLoaderTask
    {
        private readonly IBootstrapListener _listener;

        public BootstrapLoaderTask(IBootstrapListener listener)
        {
            _listener = listener;
        }

        public Task Execute(Context context)
        {
            var mainThread = Looper.MainLooper != null ? new Handler(Looper.MainLooper) : null;
            var relay = new MainThreadListener(_listener, mainThread);
            return Task.Run(() =>
            {
                bool result;
                try
                {
                    result = MxpBootstrapperLoader.Load(context).Initialize(true, relay);
                }
                catch (Exception ex)
                {
                    Mxp.Logger.Error(ex, "Mxp: Bootstrapper failed to initialize");
                    result = false;
                }

                relay.OnComplete(result);
            });
        }

        private sealed class MainThreadListener : IBootstrapListener
        {
            private readonly IBootstrapListener _listener;
            private readonly Handler _mainThread;

            public MainThreadListener(IBootstrapListener listener, Handler mainThread)
            {
                _listener = listener;
                _mainThread = mainThread;
            }

            public void OnComplete(bool result) => Post(() => _listener.OnComplete(result));

            public void OnProgressUpdate(int value) => Post(() => _listener.OnProgressUpdate(value));

            private void Post(Action action)
            {
                if (_mainThread != null)
                    _mainThread.Post(action);
                else
                    action();
            }
        }
    }
}
