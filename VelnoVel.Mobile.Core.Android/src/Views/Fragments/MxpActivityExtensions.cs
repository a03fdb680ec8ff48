/*
 * Shows dialog fragments on AppCompat activities, with each new dialog replacing any fragment that
 * holds the same tag. CanShowDialogFragment is the gate callers check first. The generic and
 * factory overloads both funnel into the FragmentManager overload, which prepares one transaction
 * and lets DialogFragment.Show commit it.
 */
using System;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

namespace VelnoVel.Mobile.Core.Views.Fragments
{
    public static class MxpActivityExtensions
    {
        public static bool CanShowDialogFragment(this IMxpActivityMonitor activityMonitor, out AppCompatActivity activity)
        {
            // The out activity is null when the current activity is not an AppCompatActivity.
            activity = activityMonitor.Activity as AppCompatActivity;
            var mxpActivity = activity as IMxpActivity;
            // An IMxpActivity decides by its suspended flag. Any other activity qualifies as long
            // as it is non-null.
            if (mxpActivity != null)
                return !mxpActivity.IsSuspended;
            return activity != null;
        }

        public static void ShowDialogFragment<T>(
            this AppCompatActivity activity, string tag, Bundle arguments = null, bool addToBackStack = true)
            where T : AppCompatDialogFragment, new()
        {
            // Null arguments are replaced with an empty Bundle, so the new fragment always
            // receives a non-null arguments bundle.
            ShowDialogFragment(activity, tag, () => activity.NewFragment<T>(arguments ?? new Bundle()), addToBackStack);
        }

        public static void ShowDialogFragment(
            this AppCompatActivity activity, string tag, Func<DialogFragment> factory, bool addToBackStack = true)
        {
            ShowDialogFragment(activity.SupportFragmentManager, tag, factory, addToBackStack);
        }

        public static void ShowDialogFragment(
            this FragmentManager fragmentManager, string tag, Func<DialogFragment> factory, bool addToBackStack = true)
        {
            Mxp.Logger.Debug("Mxp: Showing Dialog [Tag=" + tag + "]");
            var transaction = fragmentManager.BeginTransaction();
            var prevFragment = fragmentManager.FindFragmentByTag(tag);
            // The removal happens in the same transaction as the show, so the new dialog replaces
            // the old one instead of stacking on top of it.
            if (prevFragment != null) transaction.Remove(prevFragment);
            // The back-stack entry is unnamed. Pressing Back reverses the whole transaction,
            // dismissing the dialog and restoring any fragment it replaced.
            if (addToBackStack) transaction.AddToBackStack(null);
            try
            {
                // The factory runs only after the transaction is prepared. Show adds the fragment
                // and commits the transaction.
                factory().Show(transaction, tag);
            }
            catch (Java.Lang.IllegalStateException ex)
            {
                // Committing after the activity has saved its state throws this exception. The
                // exception is logged and the dialog is simply not shown, and the caller gets no
                // signal.
                Mxp.Logger.Error(ex, "IllegalStateException swallowed in ShowDialogFragment call");
            }
        }
    }
}
