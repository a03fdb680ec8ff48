// Stand-in for AndroidX.Fragment (Android host): DialogFragment. Its dialog is made when the view is created,
// shown when the fragment starts and dismissed with it.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        private bool _cancelable = true;
        private bool _dismissed;
        private bool _viewDestroyed;
        private int _backStackId = -1;

        public DialogFragment()
        {
        }

        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public Dialog Dialog { get; private set; }

        public bool ShowsDialog { get; set; } = true;

        public int Theme { get; private set; }

        public int Style { get; private set; }

        public bool Cancelable
        {
            get => _cancelable;
            set
            {
                _cancelable = value;
                Dialog?.SetCancelable(value);
            }
        }

        public void SetStyle(int style, int theme)
        {
            Style = style;
            // Unlike AndroidX, StyleNoFrame and StyleNoInput do not make Theme default to the
            // platform panel theme here; only a non-zero theme is stored.
            if (theme != 0)
                Theme = theme;
        }

        public void Show(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public int Show(FragmentTransaction transaction, string tag)
        {
            _dismissed = false;
            transaction.Add(this, tag);
            _viewDestroyed = false;
            _backStackId = transaction.Commit();
            return _backStackId;
        }

        public void ShowNow(FragmentManager manager, string tag)
        {
            _dismissed = false;
            manager.BeginTransaction().Add(this, tag).CommitNow();
        }

        public void Dismiss() => DismissInternal(false);

        public void DismissAllowingStateLoss() => DismissInternal(true);

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

        public virtual void OnCancel(IDialogInterface dialog)
        {
        }

        /// <summary>The dialog went away (by a button, cancel or Dismiss): the fragment removes itself.</summary>
        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!_viewDestroyed)
                DismissInternal(true);
        }

        void IDialogInterfaceOnCancelListener.OnCancel(IDialogInterface dialog) => OnCancel(dialog);

        void IDialogInterfaceOnDismissListener.OnDismiss(IDialogInterface dialog) => OnDismiss(dialog);

        public override LayoutInflater OnGetLayoutInflater(Bundle savedInstanceState)
        {
            var inflater = base.OnGetLayoutInflater(savedInstanceState);
            if (!ShowsDialog)
                return inflater;
            if (Dialog == null)
            {
                // Style is only stored here: the new dialog gets no no-title feature and no
                // input-blocking window flags, which AndroidX sets up from the style.
                Dialog = OnCreateDialog(savedInstanceState);
                Dialog.SetCancelable(_cancelable);
                Dialog.SetOnCancelListener(this);
                Dialog.SetOnDismissListener(this);
            }

            return inflater;
        }

        internal override View PerformCreateView(ViewGroup container, Bundle savedState)
        {
            _viewDestroyed = false;
            return base.PerformCreateView(ShowsDialog ? null : container, savedState);
        }

        internal override void PerformActivityCreated(Bundle savedState)
        {
            base.PerformActivityCreated(savedState);
            if (ShowsDialog && View != null && Dialog != null)
            {
                if (View.Parent != null)
                    throw new Java.Lang.IllegalStateException("DialogFragment can not be attached to a container view");
                Dialog.SetContentView(View);
            }
        }

        internal override void PerformStart()
        {
            base.PerformStart();
            if (Dialog != null && !_dismissed)
                Dialog.Show();
        }

        internal override void PerformStop()
        {
            base.PerformStop();
            Dialog?.Hide();
        }

        internal override void PerformDestroyView()
        {
            base.PerformDestroyView();
            if (Dialog != null)
            {
                _viewDestroyed = true;
                // AndroidX also calls OnDismiss at this point when the fragment was not dismissed
                // yet; this stub only dismisses the dialog.
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
                Dialog = null;
            }
        }

        private void DismissInternal(bool allowStateLoss)
        {
            if (_dismissed)
                return;
            _dismissed = true;
            if (Dialog != null)
            {
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
            }

            _viewDestroyed = true;
            if (Manager == null)
                return;
            if (_backStackId >= 0)
            {
                Manager.PopBackStack(_backStackId, FragmentManager.PopBackStackInclusive);
                _backStackId = -1;
            }
            else
            {
                // allowStateLoss is ignored, so removal always allows state loss; AndroidX uses a
                // plain commit when it is false.
                Manager.BeginTransaction().Remove(this).CommitAllowingStateLoss();
            }
        }
    }
}
