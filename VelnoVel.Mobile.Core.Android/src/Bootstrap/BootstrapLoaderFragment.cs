/*
 * Runs a BootstrapLoaderTask inside a retained fragment with no UI, and forwards its progress and
 * completion to whichever listener is attached at the time. The task reports back through this
 * fragment's own IBootstrapListener methods. OnComplete also stores the outcome in IsComplete and
 * Result, so a listener that was detached when loading finished can read it later. StartLoading
 * throws unless BootstrapListener has been set first.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Fragment.App;
using Java.Lang;

namespace VelnoVel.Mobile.Core.Bootstrap
{
    [Register("velnovel.mobile.core.bootstrap.BootstrapLoaderFragment")]
    public class BootstrapLoaderFragment : Fragment, IBootstrapListener
    {
        /// <inheritdoc />
        public void OnComplete(bool result)
        {
            // The finished task is no longer needed, so its reference is dropped.
            LoaderTask = null;
            IsComplete = true;
            Result = result;
            // BootstrapListener may be null while the host activity is stopped; the outcome is
            // still kept in IsComplete and Result for later.
            BootstrapListener?.OnComplete(Result);
        }

        /// <inheritdoc />
        public void OnProgressUpdate(int value)
        {
            BootstrapListener?.OnProgressUpdate(value);
        }

        public IBootstrapListener BootstrapListener { get; set; }

        public bool IsComplete { get; private set; }

        public bool Result { get; private set; }

        private BootstrapLoaderTask LoaderTask { get; set; }

        public static BootstrapLoaderFragment NewInstance(FragmentManager fragmentManager, IBootstrapListener listener)
        {
            // The fragment is created through the fragment manager's factory from its registered
            // Java class name, not with a plain constructor call.
            var fragment = (BootstrapLoaderFragment)fragmentManager.FragmentFactory.Instantiate(Java.Lang.ClassLoader.SystemClassLoader, typeof(BootstrapLoaderFragment).JavaClassName());
            fragment.BootstrapListener = listener;
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Retaining the instance keeps this fragment and its running task alive when the
            // activity is recreated, for example on rotation, so loading is not restarted.
            RetainInstance = true;
        }

        public void StartLoading(Context context)
        {
            if (BootstrapListener == null)
            {
                throw new MxpException("Cannot start loading as the BootstrapListener has not been set.");
            }

            LoaderTask = new BootstrapLoaderTask(this);
            LoaderTask.Execute(context);
        }
    }
}
