/*
 * Cancelable alert dialog with a single button. Its title, message and button text are kept in the
 * fragment arguments, so they are restored when the fragment manager recreates it. Pressing the
 * button and cancelling with back or an outside touch both call OnOkClick on the
 * IAlertDialogListener resolved from IoC. NewInstance must be used, because OnCreate reads
 * Arguments without a null check.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Views.Fragments;
using System;

namespace VelnoVel.Mobile.Core.Notifications.Alerts
{
    [Register("velnovel.mobile.core.notifications.alerts.AlertDialogFragment")]
    public class AlertDialogFragment : AppCompatDialogFragment
    {
        private const string AlertMessage = "__Message";

        private const string AlertPositiveButtonText = "__PositiveButtonText";

        private const string AlertTitle = "__Title";

        public AlertDialogFragment()
        {
        }

        /// <summary>
        /// JNI constructor used by the runtime when it wraps an existing Java instance.
        /// </summary>
        public AlertDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Resolved from the container on each access rather than stored, so the listener
        /// registered at the time of the event receives it.
        /// </summary>
        public IAlertDialogListener Listener => Mxp.IoC.Resolve<IAlertDialogListener>();

        public string Message { get; private set; }

        public string PositiveButtonText { get; private set; }

        public string Title { get; private set; }

        public override void OnCancel(IDialogInterface dialog)
        {
            base.OnCancel(dialog);
            // Cancelling counts as acknowledgement, so a waiting AlertDialogAsyncListener
            // completes whether the user taps the button or dismisses the dialog.
            Listener?.OnOkClick();
        }

        public static AlertDialogFragment NewInstance(FragmentActivity context, string message, string title, string positiveButtonText)
        {
            var args = new Bundle();
            args.PutString(AlertTitle, title);
            args.PutString(AlertMessage, message);
            args.PutString(AlertPositiveButtonText, positiveButtonText);

            return context.NewFragment<AlertDialogFragment>(args);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Arguments.GetString(AlertTitle);
            Message = Arguments.GetString(AlertMessage);
            PositiveButtonText = Arguments.GetString(AlertPositiveButtonText);

            // Lets back and outside touches dismiss the dialog; these paths reach OnCancel.
            Cancelable = true;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            return new AlertDialog.Builder(Activity)
                .SetMessage(Message)
                .SetTitle(Title)
                .SetPositiveButton(PositiveButtonText, (Object sender, DialogClickEventArgs args) =>
                {
                    Listener?.OnOkClick();
                })
                .Create();
        }
    }
}
