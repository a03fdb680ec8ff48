// Stand-in for Mono.Android (Android host): Dialog, a window of its own over the activity. Show() records it in
// HostDevice.Dialogs; its views are reachable through Window.DecorView.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        private bool _created;
        private IDialogInterfaceOnCancelListener _cancelListener;
        private IDialogInterfaceOnDismissListener _dismissListener;

        public Dialog(Context context) : this(context, 0)
        {
        }

        /// <summary>
        /// The theme id is ignored here and Context stays the given context, whereas Android's
        /// Dialog wraps that context in a ContextThemeWrapper carrying the dialog theme.
        /// </summary>
        public Dialog(Context context, int themeResId)
        {
            Context = context;
            Window = new Window(context);
            OwnerActivity = context as Activity;
        }

        public Context Context { get; }

        public Window Window { get; }

        public Activity OwnerActivity { get; set; }

        public bool IsShowing { get; private set; }

        public bool Cancelable { get; private set; } = true;

        public string Title { get; private set; }

        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public event EventHandler CancelEvent;

        public event EventHandler DismissEvent;

        public event EventHandler ShowEvent;

        public void SetCancelable(bool flag) => Cancelable = flag;

        /// <summary>
        /// This does nothing in this stub, unlike Android, where a true flag makes a touch outside
        /// the dialog's window cancel it.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel)
        {
        }

        /// <summary>
        /// This stub only stores the text, whereas Android passes the title to the dialog's window.
        /// </summary>
        public virtual void SetTitle(string title) => Title = title;

        public void SetTitle(int titleId) => SetTitle(Context.Resources.GetString(titleId));

        public void SetContentView(View view) => Window.SetContentView(view);

        public void SetContentView(int layoutResId) => Window.SetContentView(LayoutInflater.From(Context).Inflate(layoutResId, Window.Decor.Content, false));

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => (T)Window.FindViewById(id);

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;

        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;

        public virtual void Show()
        {
            if (IsShowing)
                return;
            if (!_created)
            {
                _created = true;
                OnCreate(null);
            }

            OnStart();
            IsShowing = true;
            Window.SetAttached(true);
            HostDevice.Record(HostDevice.Dialogs, this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            if (!IsShowing)
                return;
            IsShowing = false;
            Window.SetAttached(false);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing && !_created)
                return;
            var wasShowing = IsShowing;
            IsShowing = false;
            _created = false;
            Window.SetAttached(false);
            if (wasShowing)
                OnStop();
            DismissEvent?.Invoke(this, EventArgs.Empty);
            _dismissListener?.OnDismiss(this);
        }

        public virtual void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            _cancelListener?.OnCancel(this);
            Dismiss();
        }

        /// <summary>The back key while the dialog is on top: a cancelable dialog is cancelled.</summary>
        public virtual void OnBackPressed()
        {
            if (Cancelable)
                Cancel();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }
    }
}
