using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace VelnoVel.Mobile.Core.Tasks
{
    /// <summary>
    /// A background service of the app: the platform is brought up without its UI if the app is not running, then
    /// the work runs on the service's worker thread.
    /// </summary>
    public abstract class MxpIntentService : IntentService
    {
        protected MxpIntentService(string name) : base(name)
        {
        }

        protected MxpIntentService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnHandleIntent(Intent intent)
        {
            MxpBootstrapperLoader.Load(ApplicationContext).Initialize(false);
            OnExecute(intent).GetAwaiter().GetResult();
        }

        protected abstract Task OnExecute(Intent intent);
    }
}
