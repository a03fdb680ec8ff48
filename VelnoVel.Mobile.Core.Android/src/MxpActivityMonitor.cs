using Android.App;
using Android.OS;

namespace VelnoVel.Mobile.Core
{
    /// <summary>
    /// Gives the activity currently on top, for services that need one to start activities or show dialogs.
    /// </summary>
    public interface IMxpActivityMonitor
    {
        Activity Activity { get; }
    }

    /// <summary>
    /// Tracks the top activity through the application's lifecycle callbacks: an activity becomes the top one when it
    /// is created or resumed and stops being it when it is destroyed. The listener hears of each change.
    /// </summary>
    public class MxpActivityMonitor : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IMxpActivityMonitor
    {
        private readonly IMxpActivityMonitorListener _listener;

        public MxpActivityMonitor(IMxpActivityMonitorListener listener)
        {
            _listener = listener;
        }

        public Activity Activity { get; private set; }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            SetActivity(activity);
        }

        public void OnActivityDestroyed(Activity activity)
        {
            if (Activity == activity)
                SetActivity(null);
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            SetActivity(activity);
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            SetActivity(activity);
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        private void SetActivity(Activity activity)
        {
            if (Activity == activity)
                return;
            Activity = activity;
            _listener?.OnActivitySet(activity);
        }
    }
}
