using System;
using Android.App;
using Android.Content;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Presenters
{
    /// <summary>
    /// Shows the view the navigation map names for a request when that view is an activity: it is started with the
    /// request in its Intent, from the activity on top. Close goes back in the activity on top, or finishes it when
    /// the request names that activity. Hints go to the activity on top.
    /// </summary>
    public abstract class MxpViewPresenter : IMxpViewPresenter
    {
        protected Activity CurrentActivity => Mxp.IoC.TryResolve(out IMxpActivityMonitor monitor) ? monitor.Activity : null;

        public virtual bool Show(NavigationRequest request)
        {
            var mapEntry = request.ResolveMapping();
            if (!typeof(Activity).IsAssignableFrom(mapEntry.View))
            {
                Mxp.Logger.Warn("Mxp: No view to show " + mapEntry.View.Name + " for " + request);
                return false;
            }

            var context = (Context)CurrentActivity ?? Application.Context;
            var intent = new Intent(context, mapEntry.View);
            intent.AddNavigationRequest(request);
            intent.AddFlags(ToActivityFlags(request.Flags));
            if (!(context is Activity))
                intent.AddFlags(ActivityFlags.NewTask);
            // A start from a link (the activity on top was opened with its data) replaces what the app showed.
            else if (((Activity)context).Intent?.Data != null)
                intent.AddFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);

            Mxp.Logger.Debug("Mxp: Starting " + mapEntry.View.Name + " for " + request);
            RunOnUiThread(() => context.StartActivity(intent));
            return true;
        }

        public virtual bool Close(GoBackNavigationRequest request)
        {
            var activity = CurrentActivity;
            if (activity == null)
                return false;

            var mapEntry = Mxp.IoC.Resolve<INavigationMapper>().ResolveMapping(request.Key);
            if (mapEntry == null)
            {
                RunOnUiThread(activity.OnBackPressed);
                return true;
            }

            if (mapEntry.View.IsInstanceOfType(activity))
            {
                RunOnUiThread(activity.Finish);
                return true;
            }

            return false;
        }

        public virtual void ChangePresentation(IMxpPresentationHint hint)
        {
            if (CurrentActivity is IMxpActivity activity)
                RunOnUiThread(() => activity.ChangePresentation(hint));
        }

        protected static void RunOnUiThread(Action action)
        {
            var dispatcher = Mxp.Dispatcher;
            if (dispatcher != null && !dispatcher.IsOnUIThread)
                dispatcher.BeginInvoke(action);
            else
                action();
        }

        private static ActivityFlags ToActivityFlags(NavigationFlags flags)
        {
            ActivityFlags result = 0;
            if (flags.HasFlag(NavigationFlags.NoHistory))
                result |= ActivityFlags.NoHistory;
            if (flags.HasFlag(NavigationFlags.ClearTop))
                result |= ActivityFlags.ClearTop;
            if (flags.HasFlag(NavigationFlags.SingleTop))
                result |= ActivityFlags.SingleTop;
            if (flags.HasFlag(NavigationFlags.ClearTask))
                result |= ActivityFlags.ClearTask | ActivityFlags.NewTask;
            return result;
        }
    }
}
