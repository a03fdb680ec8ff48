/*
 * Shows a modal text-input dialog and reports the typed text, or a cancel, to the listener
 * resolved from the IoC container. NewInstance packs the texts into the fragment's arguments
 * bundle, OnCreate reads them back into properties, and OnCreateDialog builds the alert around an
 * EditText. Typed text is kept across recreation: OnSaveInstanceState stores it, and
 * OnCreateDialog reads it back in place of the initial text.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using VelnoVel.Mobile.Core.Views.Fragments;
using AndroidXDialogFragment = AndroidX.AppCompat.App.AppCompatDialogFragment;
using AndroidXFragmentActivity = AndroidX.Fragment.App.FragmentActivity;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Notifications.Input
{
    [Register("velnovel.mobile.core.notifications.input.InputDialogFragment")]
    public class InputDialogFragment : AndroidXDialogFragment
    {
        public InputDialogFragment()
        {
        }

        /// <summary>
        /// The Android runtime uses this constructor when it wraps an existing Java object; the
        /// properties stay unset until OnCreate runs.
        /// </summary>
        public InputDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public string? Hint { get; private set; }

        public string? InitialText { get; private set; }

        /// <summary>
        /// Resolved on every access, so each click goes to whatever listener is registered at that
        /// moment; the null-conditional calls skip a null result.
        /// </summary>
        public IInputDialogListener? Listener => Mxp.IoC.Resolve<IInputDialogListener>();

        public string Message { get; private set; }

        public string? NegativeButtonText { get; private set; }

        public string? PositiveButtonText { get; private set; }

        public string Title { get; private set; }

        private EditText Input { get; set; }

        /// <summary>
        /// Values go into the arguments bundle rather than fields because the bundle is kept when
        /// the system recreates the fragment, and OnCreate reads them back from it.
        /// </summary>
        public static InputDialogFragment NewInstance(AndroidXFragmentActivity context, string message, string title,
                                                      string hint, string positiveButtonText, string negativeButtonText,
                                                      string? initialText = null)
        {
            var arguments = new Bundle();
            arguments.PutString(InputTitle, title);
            arguments.PutString(InputMessage, message);
            arguments.PutString(InputHintText, hint);
            arguments.PutString(InputInitialText, initialText);
            arguments.PutString(InputPositiveButtonText, positiveButtonText);
            arguments.PutString(InputNegativeButtonText, negativeButtonText);

            return context.NewFragment<InputDialogFragment>(arguments);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Arguments.GetString(InputTitle);
            Message = Arguments.GetString(InputMessage);
            Hint = Arguments.GetString(InputHintText);
            InitialText = Arguments.GetString(InputInitialText);
            PositiveButtonText = Arguments.GetString(InputPositiveButtonText);
            NegativeButtonText = Arguments.GetString(InputNegativeButtonText);

            // Back presses and outside taps do not close the dialog, so it is closed through its
            // buttons, whose handlers call the listener.
            Cancelable = false;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Saved text wins over InitialText after recreation. For example, with InitialText
            // "abc", the user types "abcd" and rotates, and the field shows "abcd". If the user
            // clears the field, no key is saved, GetString gives null, and the field comes back
            // empty rather than "abc".
            string? text = InitialText;

            if (savedInstanceState != null)
            {
                text = savedInstanceState.GetString(InputText);
            }

            Input = new EditText(Activity)
            {
                Hint = Hint,
                Text = text,
                InputType = InputTypes.ClassText,
                ImeOptions = ImeAction.Done
            };
            Input.SetMaxLines(5);

            return new AlertDialog.Builder(Activity)
                                  .SetMessage(Message)
                                  .SetTitle(Title)
                                  .SetView(Input)
                                  .SetPositiveButton(PositiveButtonText, delegate
                                  {
                                      // Text is read when the click happens, so the listener gets
                                      // what is in the field when OK is pressed.
                                      Listener?.OnOkClick(Input.Text);
                                  })
                                  .SetNegativeButton(NegativeButtonText, delegate
                                  {
                                      Listener?.OnCancelClick();
                                  })
                                  .Create();
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // Empty text is not stored, so OnCreateDialog reads null for the key.
            if (!string.IsNullOrEmpty(Input.Text))
            {
                outState.PutString(InputText, Input.Text);
            }
        }

        /// <summary>
        /// These are the bundle keys. __Text holds the live field content and is kept apart from
        /// __InitialText, so restored typing and the caller's starting value do not overwrite each
        /// other.
        /// </summary>
        private const string InputHintText = "__HintText";
        private const string InputInitialText = "__InitialText";
        private const string InputText = "__Text";
        private const string InputMessage = "__Message";
        private const string InputNegativeButtonText = "__NegativeButtonText";
        private const string InputPositiveButtonText = "__PositiveButtonText";
        private const string InputTitle = "__Title";
    }
}
