// Stand-in for AndroidX.AppCompat (Android host): AppCompatDialog, AlertDialog and its Builder. The alert builds a
// small view tree (title, message, custom view, items, buttons with android.R.id.button1/2/3) so that a host can tap
// its buttons and items like any other view; a tap calls the handler and dismisses the dialog.
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace AndroidX.AppCompat.App
{
    public class AppCompatDialog : Android.App.Dialog
    {
        public AppCompatDialog(Context context) : base(context)
        {
        }

        public AppCompatDialog(Context context, int theme) : base(context, theme)
        {
        }
    }

    public class AlertDialog : AppCompatDialog
    {
        private readonly Builder _builder;

        protected AlertDialog(Context context) : this(context, 0)
        {
        }

        protected AlertDialog(Context context, int themeResId) : base(context, themeResId)
        {
        }

        private AlertDialog(Builder builder) : base(builder.Context, builder.Theme)
        {
            _builder = builder;
            base.SetTitle(builder.Title);
            SetCancelable(builder.Cancelable);
            Message = builder.Message;
        }

        public string Message { get; private set; }

        /// <summary>The item texts of a list dialog (null for none).</summary>
        public string[] Items => _builder?.Items;

        public void SetMessage(string message)
        {
            Message = message;
            if (FindViewById(Android.Resource.Id.Message) is TextView view)
                view.Text = message;
        }

        public override void SetTitle(string title)
        {
            base.SetTitle(title);
            if (FindViewById(Android.Resource.Id.Title) is TextView view)
                view.Text = title;
        }

        /// <summary>The button for DialogButtonType.Positive/Negative/Neutral (-1/-2/-3), once the dialog was shown.</summary>
        public Button GetButton(int whichButton) => FindViewById(whichButton switch
        {
            (int)DialogButtonType.Positive => Android.Resource.Id.Button1,
            (int)DialogButtonType.Negative => Android.Resource.Id.Button2,
            (int)DialogButtonType.Neutral => Android.Resource.Id.Button3,
            _ => 0
        }) as Button;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (_builder == null)
                return;
            var context = Context;
            var panel = new LinearLayout(context) { Orientation = Orientation.Vertical };
            if (!string.IsNullOrEmpty(Title))
                panel.AddView(new TextView(context) { Id = Android.Resource.Id.Title, Text = Title });
            if (Message != null)
                panel.AddView(new TextView(context) { Id = Android.Resource.Id.Message, Text = Message });
            if (_builder.View != null)
            {
                // A custom view that already has a parent is moved here. In Android, adding a view
                // that still has a parent throws instead.
                if (_builder.View.Parent is ViewGroup parent)
                    parent.RemoveView(_builder.View);
                panel.AddView(_builder.View);
            }

            if (_builder.Items != null)
            {
                var list = new LinearLayout(context) { Orientation = Orientation.Vertical, Id = Android.Resource.Id.List };
                for (var i = 0; i < _builder.Items.Length; i++)
                {
                    var which = i;
                    var item = new TextView(context) { Id = Android.Resource.Id.Text1, Text = _builder.Items[i] };
                    item.Click += (s, e) => Press(_builder.ItemsHandler, which);
                    list.AddView(item);
                }

                panel.AddView(list);
            }

            var buttons = new LinearLayout(context) { Orientation = Orientation.Horizontal };
            AddButton(buttons, Android.Resource.Id.Button3, _builder.NeutralText, _builder.NeutralHandler, DialogButtonType.Neutral);
            AddButton(buttons, Android.Resource.Id.Button2, _builder.NegativeText, _builder.NegativeHandler, DialogButtonType.Negative);
            AddButton(buttons, Android.Resource.Id.Button1, _builder.PositiveText, _builder.PositiveHandler, DialogButtonType.Positive);
            if (buttons.ChildCount > 0)
                panel.AddView(buttons);
            SetContentView(panel);
        }

        private void AddButton(ViewGroup parent, int id, string text, EventHandler<DialogClickEventArgs> handler, DialogButtonType which)
        {
            // Only a null label skips the button here, so an empty label still gives a button.
            // AppCompat hides a button whose label is empty and that has no icon.
            if (text == null)
                return;
            var button = new Button(Context) { Id = id, Text = text };
            button.Click += (s, e) => Press(handler, (int)which);
            parent.AddView(button);
        }

        private void Press(EventHandler<DialogClickEventArgs> handler, int which)
        {
            handler?.Invoke(this, new DialogClickEventArgs(which));
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            public Builder(Context context) : this(context, 0)
            {
            }

            public Builder(Context context, int themeResId)
            {
                Context = context;
                Theme = themeResId;
            }

            public Context Context { get; }

            internal int Theme { get; }

            internal string Title { get; private set; }

            internal string Message { get; private set; }

            internal View View { get; private set; }

            internal bool Cancelable { get; private set; } = true;

            internal string[] Items { get; private set; }

            internal EventHandler<DialogClickEventArgs> ItemsHandler { get; private set; }

            internal string PositiveText { get; private set; }

            internal EventHandler<DialogClickEventArgs> PositiveHandler { get; private set; }

            internal string NegativeText { get; private set; }

            internal EventHandler<DialogClickEventArgs> NegativeHandler { get; private set; }

            internal string NeutralText { get; private set; }

            internal EventHandler<DialogClickEventArgs> NeutralHandler { get; private set; }

            public Builder SetTitle(string title)
            {
                Title = title;
                return this;
            }

            public Builder SetTitle(int titleId) => SetTitle(Context.Resources.GetString(titleId));

            public Builder SetMessage(string message)
            {
                Message = message;
                return this;
            }

            public Builder SetMessage(int messageId) => SetMessage(Context.Resources.GetString(messageId));

            public Builder SetView(View view)
            {
                View = view;
                return this;
            }

            public Builder SetView(int layoutResId) => SetView(LayoutInflater.From(Context).Inflate(layoutResId, null));

            public Builder SetCancelable(bool cancelable)
            {
                Cancelable = cancelable;
                return this;
            }

            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                Items = items;
                ItemsHandler = handler;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                PositiveText = text;
                PositiveHandler = handler;
                return this;
            }

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                NegativeText = text;
                NegativeHandler = handler;
                return this;
            }

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler)
            {
                NeutralText = text;
                NeutralHandler = handler;
                return this;
            }

            public AlertDialog Create() => new AlertDialog(this);

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    public class AppCompatDialogFragment : AndroidX.Fragment.App.DialogFragment
    {
        public AppCompatDialogFragment()
        {
        }

        protected AppCompatDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) => new AppCompatDialog(RequireContext(), Theme);
    }
}
