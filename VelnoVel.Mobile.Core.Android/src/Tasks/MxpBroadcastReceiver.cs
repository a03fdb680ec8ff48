using System;
using Android.Content;
using Android.Runtime;

namespace VelnoVel.Mobile.Core.Tasks
{
    /// <summary>
    /// A broadcast receiver of the app: the platform is brought up without its UI if the app is not running, then
    /// the broadcast is handled.
    /// </summary>
    public abstract class MxpBroadcastReceiver : BroadcastReceiver
    {
        protected MxpBroadcastReceiver()
        {
        }

        protected MxpBroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override void OnReceive(Context context, Intent intent)
        {
            MxpBootstrapperLoader.Load(context.ApplicationContext).Initialize(false);
            OnExecute(context, intent);
        }

        protected abstract void OnExecute(Context context, Intent intent);
    }
}
