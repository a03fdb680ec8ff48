/*
 * Non-cancelable confirmation dialog with positive and negative buttons, plus an optional neutral
 * button. The pressed button is reported to the IConfirmationDialogListener resolved from IoC on
 * each access. NewInstance puts all texts in the argument bundle, and OnCreate reads them back, so
 * recreation restores the same buttons. Since cancelling is disabled, the user can close the
 * dialog only through one of its buttons.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using VelnoVel.Mobile.Core.Views.Fragments;
using System;

namespace VelnoVel.Mobile.Core.Notifications.Confirmations
{
    [Register("velnovel.mobile.core.notifications.confirmations.ConfirmationDialogFragment")]
    public class ConfirmationDialogFragment : AppCompatDialogFragment
    {
        private const string ConfirmationMessage = "__Message";

        private const string ConfirmationNegativeButtonText = "__NegativeButtonText";

        private const string ConfirmationNeutralButtonText = "__NeutralButtonText";

        private const string ConfirmationPositiveButtonText = "__PositiveButtonText";

        private const string ConfirmationTitle = "__Title";

        public ConfirmationDialogFragment()
        {
        }

        /// <summary>
        /// JNI constructor used by the runtime when it wraps an existing Java instance.
        /// </summary>
        public ConfirmationDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public IConfirmationDialogListener Listener => Mxp.IoC.Resolve<IConfirmationDialogListener>();

        public string Message { get; private set; }

        public string NegativeButtonText { get; private set; }

        public string NeutralButtonText { get; private set; }

        public string PositiveButtonText { get; private set; }

        public string Title { get; private set; }

        public static ConfirmationDialogFragment NewInstance(FragmentActivity context, string message, string title,
            string positiveButtonText, string negativeButtonText, string neutralButtonText = null)
        {
            var args = new Bundle();
            args.PutString(ConfirmationTitle, title);
            args.PutString(ConfirmationMessage, message);
            args.PutString(ConfirmationPositiveButtonText, positiveButtonText);
            args.PutString(ConfirmationNegativeButtonText, negativeButtonText);
            // The neutral key is written only when text is given; otherwise GetString in OnCreate
            // returns null and no neutral button is shown.
            if (!string.IsNullOrEmpty(neutralButtonText))
            {
                args.PutString(ConfirmationNeutralButtonText, neutralButtonText);
            }

            return context.NewFragment<ConfirmationDialogFragment>(args);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Arguments.GetString(ConfirmationTitle);
            Message = Arguments.GetString(ConfirmationMessage);
            PositiveButtonText = Arguments.GetString(ConfirmationPositiveButtonText);
            NegativeButtonText = Arguments.GetString(ConfirmationNegativeButtonText);
            NeutralButtonText = Arguments.GetString(ConfirmationNeutralButtonText);

            // Back presses and outside touches are ignored, so each close made by the user goes
            // through a button callback.
            Cancelable = false;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity)
                .SetMessage(Message)
                .SetTitle(Title)
                .SetPositiveButton(PositiveButtonText, (Object sender, DialogClickEventArgs args) =>
                {
                    Listener?.OnPositiveButtonClick();
                })
                .SetNegativeButton(NegativeButtonText, (Object sender, DialogClickEventArgs args) =>
                {
                    Listener?.OnNegativeButtonClick();
                });
            // Example: neutralButtonText "Later" gives three buttons, while null or "" gives just
            // positive and negative.
            if (!string.IsNullOrEmpty(NeutralButtonText))
            {
                builder.SetNeutralButton(NeutralButtonText, (Object sender, DialogClickEventArgs args) =>
                {
                    Listener?.OnNeutralButtonClick();
                });
            }

            return builder.Create();
        }
    }
}
