/*
 * Shows, updates and hides one progress dialog fragment, tagged MxpProgressDialog, in the current
 * top activity. Showing and hiding are posted to the main synchronization context, and both return
 * an already completed task. Updates reach the dialog by looking it up by tag. Hiding also falls
 * back to _shownDialog, the fragment the last show created, so a hide can remove a dialog that the
 * tag lookup cannot find yet.
 */
using System;
using System.Threading.Tasks;
using Java.Lang;
using MvvmCross.Platforms.Android;
using VelnoVel.Mobile.Core.Views.Fragments;

namespace VelnoVel.Mobile.Core.Notifications.Progress
{
    public sealed class ProgressNotificationPresenter : IProgressNotificationPresenter
    {
        /// <summary>
        /// Disposing removes any shown progress dialog through the same path as HideProgress, but
        /// without posting first.
        /// </summary>
        public void Dispose()
        {
            ClearProgressIndicator();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removes the fragment found by tag, so the notification argument is ignored, and one call
        /// hides whatever progress dialog is shown. It is posted, so it runs after a show posted before it;
        /// while that show's transaction is still pending the tag finds nothing, and the dialog it made is removed.
        /// </summary>
        public Task HideProgress<T>(T notification)
            where T : ProgressNotification
        {
            Android.App.Application.SynchronizationContext.Post(ignored => ClearProgressIndicator(), null);
            return Task.FromResult((object?)null);
        }

        public Task ShowProgress<T>(T notification)
            where T : ProgressNotification
        {
            // The check runs on the caller's thread before posting; if it fails, nothing is posted
            // and the returned task still completes.
            if (ActivityMonitor.CanShowDialogFragment(out var currentActivity))
            {
                Android.App.Application.SynchronizationContext.Post(ignored =>
                {
                    // The factory records the new fragment in _shownDialog, so
                    // ClearProgressIndicator can still remove it when the tag lookup finds
                    // nothing.
                    currentActivity.ShowDialogFragment(ProgressDialogTag,
                                                       () => _shownDialog = ProgressDialogFragment.NewInstance(currentActivity, notification.IsIndeterminate, notification.Message, null, (int)notification.Value),
                                                       addToBackStack: false);
                }, null);
            }
            else
            {
                Mxp.Logger.Warn("Mxp: Activity suspended. Skip showing MxpProgressDialog.");
            }
            return Task.FromResult((object?)null);
        }

        public Task UpdateProgress<T>(T notification)
            where T : ProgressNotification
        {
            // Does nothing while no fragment with the tag is found, for example before the posted
            // show has run.
            ProgressDialog?.UpdateProgress(notification.Message, (int)notification.Value);
            return Task.FromResult((object?)null);
        }

        private IMxpActivityMonitor ActivityMonitor => Mxp.IoC.Resolve<IMxpActivityMonitor>();

        /// <summary>
        /// Null when the top activity is not an AppCompatActivity or holds no fragment with this
        /// tag.
        /// </summary>
        private ProgressDialogFragment? ProgressDialog =>
            (((MvvmCross.Platforms.Android.IMvxAndroidCurrentTopActivity)ActivityMonitor).Activity as AndroidX.AppCompat.App.AppCompatActivity)?.SupportFragmentManager.FindFragmentByTag(ProgressDialogTag) as ProgressDialogFragment;

        private void ClearProgressIndicator()
        {
            // Any exception in the lookup or the posting is logged here, so this method does not
            // throw.
            try
            {
                // The fragment found by tag is used first; _shownDialog covers one that was
                // created but cannot be found by tag yet.
                if ((ProgressDialog ?? _shownDialog) is { } progressDialog)
                {
                    _shownDialog = null; // removed below: a later hide has nothing left to remove
                    if (ActivityMonitor.CanShowDialogFragment(out var currentActivity))
                    {
                        // Removal is posted again, so it runs after work already queued;
                        // CommitAllowingStateLoss lets it commit even after the activity has saved
                        // its state.
                        Android.App.Application.SynchronizationContext.Post(ignored =>
                        {
                            try
                            {
                                currentActivity.SupportFragmentManager.BeginTransaction().Remove(progressDialog).CommitAllowingStateLoss();
                            }
                            catch (IllegalStateException ex)
                            {
                                Mxp.Logger.Error(ex, "IllegalStateException swallowed in ClearProgressIndicator call");
                            }
                        }, null);
                    }
                    else
                    {
                        Mxp.Logger.Warn("Mxp: Activity suspended. Skip closing MxpProgressDialog.");
                    }
                }
            }
            catch (System.Exception exc)
            {
                Mxp.Logger.Error(exc, "Dismissing the progress indicator thrown exception. Exception handled.");
            }
        }

        private ProgressDialogFragment? _shownDialog;

        private const string ProgressDialogTag = "MxpProgressDialog";
    }
}
