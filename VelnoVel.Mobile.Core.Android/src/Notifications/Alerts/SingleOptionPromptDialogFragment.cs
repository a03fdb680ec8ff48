/*
 * Dialog that lists string items and reports one choice, or a cancellation, to the
 * ISingleOptionPromptDialogListener resolved from IoC on each access. NewInstance stores the title
 * and items in the argument bundle and OnCreate reads them back, so they survive recreation.
 * Tapping an item reports its index with the cancelled flag false. Cancelling reports a null index
 * with the flag true.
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
    [Register("velnovel.mobile.core.notifications.alerts.SingleOptionPromptDialogFragment")]
    public class SingleOptionPromptDialogFragment : AppCompatDialogFragment
    {
        private const string SingleOptionPromptItems = "__Items";

        private const string SingleOptionPromptTitle = "__Title";

        public SingleOptionPromptDialogFragment()
        {
        }

        /// <summary>
        /// JNI constructor used by the runtime when it wraps an existing Java instance.
        /// </summary>
        public SingleOptionPromptDialogFragment(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public string[] Items { get; private set; }

        public ISingleOptionPromptDialogListener Listener => Mxp.IoC.Resolve<ISingleOptionPromptDialogListener>();

        public string Title { get; private set; }

        public static SingleOptionPromptDialogFragment NewInstance(FragmentActivity context, string title, string[] items)
        {
            var args = new Bundle();
            args.PutString(SingleOptionPromptTitle, title);
            args.PutStringArray(SingleOptionPromptItems, items);

            return context.NewFragment<SingleOptionPromptDialogFragment>(args);
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = Arguments.GetString(SingleOptionPromptTitle);
            Items = Arguments.GetStringArray(SingleOptionPromptItems);
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var builder = new AlertDialog.Builder(Activity)
                .SetTitle(Title)
                .SetItems(Items, (Object sender, DialogClickEventArgs args) =>
                {
                    // Which is the zero-based position in Items; for example, tapping the second
                    // entry reports 1.
                    Listener?.OnItemClick(new SingleOptionPromptResult(args.Which, false));
                });

            return builder.Create();
        }

        public override void OnCancel(IDialogInterface dialog)
        {
            // The listener is told before base.OnCancel runs.
            Listener?.OnItemClick(new SingleOptionPromptResult(null, true));
            base.OnCancel(dialog);
        }
    }
}
