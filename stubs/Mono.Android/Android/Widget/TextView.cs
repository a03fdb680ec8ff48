// Stand-in for Mono.Android (Android host): TextView, EditText, Button and CheckedTextView. Text changes raise the
// text events (as every setText does on Android); an editor action raises EditorAction.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// TextView keeps its text as a string and reads a few XML attributes. Each SetText fires the
    /// before, on and after text-change hooks in that order, even when the text does not change.
    /// EditText adds a selection range; Button and EditText set Clickable.
    /// </summary>
    public class TextView : View
    {
        private string _text = string.Empty;

        public TextView(Context context) : this(context, null, 0, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
        {
        }

        public TextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            if (attrs == null)
                return;
            _text = Resources.Unescape(AndroidAttr(attrs, "text")) ?? string.Empty;
            Hint = Resources.Unescape(AndroidAttr(attrs, "hint"));
            if (int.TryParse(AndroidAttr(attrs, "maxLines"), out var maxLines))
                MaxLines = maxLines;
            // Only literal # colors are read; a color reference or selector leaves the text black,
            // where Android resolves it.
            if (AndroidAttr(attrs, "textColor") is { } color && color.StartsWith("#", StringComparison.Ordinal))
                CurrentTextColor = ResourceTable.ParseColor(color);
            ImeOptions = AndroidAttr(attrs, "imeOptions") switch
            {
                "actionDone" => ImeAction.Done,
                "actionNext" => ImeAction.Next,
                "actionSearch" => ImeAction.Search,
                "actionGo" => ImeAction.Go,
                "actionSend" => ImeAction.Send,
                _ => ImeAction.Unspecified
            };
            InputType = AndroidAttr(attrs, "inputType") is { } inputType ? ParseInputType(inputType) : InputType;
            // Only bold is applied; italic in textStyle is ignored here, unlike Android.
            if (AndroidAttr(attrs, "textStyle") is { } style && style.Contains("bold"))
                Typeface = Typeface.DefaultBold;
        }

        protected TextView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>The text; setting it raises BeforeTextChanged, TextChanged and AfterTextChanged.</summary>
        public string Text
        {
            get => _text;
            set => SetText(value, BufferType.Normal);
        }

        public Java.Lang.ICharSequence TextFormatted
        {
            get => new Java.Lang.String(_text);
            set => Text = value?.ToString();
        }

        public IEditable EditableText => new Editable(this);

        public string Hint { get; set; }

        public string Error { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

        public ImeAction ImeOptions { get; set; }

        public virtual InputTypes InputType { get; set; } = InputTypes.ClassText;

        public int MaxLines { get; private set; } = int.MaxValue;

        public int CurrentTextColor { get; private set; } = unchecked((int)0xff000000);

        public Typeface Typeface { get; set; } = Typeface.Default;

        public float TextSize { get; set; } = 14f;

        public int Length() => _text.Length;

        public event EventHandler<TextChangedEventArgs> BeforeTextChanged;

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

        public event EventHandler<EditorActionEventArgs> EditorAction;

        public void SetText(string text, BufferType type)
        {
            var old = _text;
            var value = text ?? string.Empty;
            BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, value.Length));
            _text = value;
            OnTextChanged(new Java.Lang.String(value), 0, old.Length, value.Length);
            TextChanged?.Invoke(this, new TextChangedEventArgs(value, 0, old.Length, value.Length));
            AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(EditableText));
        }

        public void SetText(int resid) => Text = Context.Resources.GetString(resid);

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => SetText(text?.ToString(), type);

        protected virtual void OnTextChanged(Java.Lang.ICharSequence text, int start, int lengthBefore, int lengthAfter)
        {
        }

        public void SetError(string error, Android.Graphics.Drawables.Drawable icon) => Error = error;

        public void SetHint(int resid) => Hint = Context.Resources.GetString(resid);

        public void SetMaxLines(int maxLines) => MaxLines = maxLines;

        /// <summary>
        /// Only MaxLines changes here; Android's setSingleLine also clears the multi-line input
        /// flag.
        /// </summary>
        public void SetSingleLine(bool singleLine) => MaxLines = singleLine ? 1 : int.MaxValue;

        public void SetTextColor(Color color) => CurrentTextColor = color.ToArgb();

        public void SetTypeface(Typeface tf, TypefaceStyle style) => Typeface = Typeface.Create(tf, style);

        public void SetTypeface(Typeface tf) => Typeface = tf;

        /// <summary>The IME action key (Done, Next ...): EditorAction handlers first; unhandled Next moves focus, Done hides the keyboard.</summary>
        public virtual void OnEditorAction(ImeAction actionCode)
        {
            var args = new EditorActionEventArgs(false, actionCode, null);
            EditorAction?.Invoke(this, args);
            if (args.Handled)
                return;
            // Done is the only unhandled action with a default here; an unhandled Next moves no
            // focus, where Android moves it to the next field.
            if (actionCode == ImeAction.Done)
                InputMethodManager.Instance.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
        }

        public override string ToString() => GetType().Name + "{" + _text + "}";

        private static InputTypes ParseInputType(string value)
        {
            var result = InputTypes.Null;
            foreach (var part in value.Split('|'))
            {
                result |= part.Trim() switch
                {
                    "text" => InputTypes.ClassText,
                    "number" => InputTypes.ClassNumber,
                    "numberDecimal" => InputTypes.ClassNumber | InputTypes.NumberFlagDecimal,
                    "numberSigned" => InputTypes.ClassNumber | InputTypes.NumberFlagSigned,
                    "phone" => InputTypes.ClassPhone,
                    "datetime" or "date" or "time" => InputTypes.ClassDatetime,
                    "textPassword" => InputTypes.ClassText | InputTypes.TextVariationPassword,
                    "textVisiblePassword" => InputTypes.ClassText | InputTypes.TextVariationVisiblePassword,
                    "textEmailAddress" => InputTypes.ClassText | InputTypes.TextVariationEmailAddress,
                    "textUri" => InputTypes.ClassText | InputTypes.TextVariationUri,
                    "textMultiLine" => InputTypes.ClassText | InputTypes.TextFlagMultiLine,
                    "textCapSentences" => InputTypes.ClassText | InputTypes.TextFlagCapSentences,
                    "textNoSuggestions" => InputTypes.ClassText | InputTypes.TextFlagNoSuggestions,
                    _ => InputTypes.ClassText
                };
            }

            return result;
        }

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
            Editable = 2
        }

        public class EditorActionEventArgs : EventArgs
        {
            public EditorActionEventArgs(bool handled, ImeAction actionId, KeyEvent e)
            {
                Handled = handled;
                ActionId = actionId;
                Event = e;
            }

            public bool Handled { get; set; }

            public ImeAction ActionId { get; }

            public KeyEvent Event { get; }
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : this(context, null)
        {
        }

        public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public EditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            FocusableInTouchMode = true;
            Clickable = true;
        }

        protected EditText(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public int SelectionStart { get; private set; }

        public int SelectionEnd { get; private set; }

        public void SetSelection(int index) => SetSelection(index, index);

        public void SetSelection(int start, int stop)
        {
            if (start < 0 || stop > Length())
                throw new Java.Lang.IllegalArgumentException("setSelection(" + start + ", " + stop + ") out of range");
            SelectionStart = start;
            SelectionEnd = stop;
        }

        public void SelectAll() => SetSelection(0, Length());
    }

    public class Button : TextView
    {
        public Button(Context context) : this(context, null)
        {
        }

        public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public Button(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Clickable = true;
        }

        protected Button(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Clickable = true;
        }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : this(context, null)
        {
        }

        public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Checked = AndroidAttr(attrs, "checked") == "true";
        }

        public bool Checked { get; set; }

        public void Toggle() => Checked = !Checked;
    }
}
