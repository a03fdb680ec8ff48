// Stand-in for AndroidX.AppCompat (Android host): SearchView. Its query field is an EditText (typing into it raises
// OnQueryTextChange; its Search action submits), as in AppCompat.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

namespace AndroidX.AppCompat.Widget
{
    public class SearchView : LinearLayout, ICollapsibleActionView
    {
        private readonly EditText _query;
        private IOnQueryTextListener _listener;
        private string _oldQuery = string.Empty;

        public SearchView(Context context) : this(context, null)
        {
        }

        public SearchView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _query = new EditText(context) { ImeOptions = ImeAction.Search };
            _query.TextChanged += (s, e) => OnTextChanged();
            _query.EditorAction += (s, e) =>
            {
                // Only these three actions submit here. AppCompat's SearchView submits on any
                // editor action from the query field.
                if (e.ActionId == ImeAction.Search || e.ActionId == ImeAction.Done || e.ActionId == ImeAction.Unspecified)
                {
                    Submit();
                    e.Handled = true;
                }
            };
            AddView(_query);
            QueryHint = AppAttr(attrs, "queryHint") ?? AndroidAttr(attrs, "queryHint");
        }

        protected SearchView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public string Query => _query.Text;

        /// <summary>The query field (the EditText a user types into).</summary>
        public EditText QueryField => _query;

        public string QueryHint
        {
            get => _query.Hint;
            set => _query.Hint = value;
        }

        public bool Iconified { get; set; } = true;

        public int MaxWidth { get; set; }

        public void SetOnQueryTextListener(IOnQueryTextListener listener) => _listener = listener;

        public void SetIconifiedByDefault(bool iconified) => Iconified = iconified;

        /// <summary>Sets the query text (text-change callbacks run when it differs); submit runs the submit callbacks for a non-empty query.</summary>
        public void SetQuery(string query, bool submit)
        {
            _query.Text = query ?? string.Empty;
            if (submit && !string.IsNullOrEmpty(query))
                Submit();
        }

        public void OnActionViewExpanded()
        {
            Iconified = false;
            _query.RequestFocus();
        }

        public void OnActionViewCollapsed()
        {
            SetQuery(string.Empty, false);
            ClearFocus();
            _query.ClearFocus();
            Iconified = true;
        }

        private void OnTextChanged()
        {
            var text = _query.Text;
            if (text == _oldQuery)
                return;
            _oldQuery = text;
            _listener?.OnQueryTextChange(text);
        }

        private void Submit()
        {
            var text = _query.Text;
            // An all-blank query such as "  " is submitted here. AppCompat submits only when the
            // trimmed query is not empty.
            if (string.IsNullOrEmpty(text))
                return;
            if (_listener?.OnQueryTextSubmit(text) == true)
                return;
            InputMethodManager.Instance.HideSoftInputFromWindow(WindowToken, HideSoftInputFlags.None);
        }

        public interface IOnQueryTextListener : IJavaObject
        {
            bool OnQueryTextChange(string newText);

            bool OnQueryTextSubmit(string query);
        }
    }
}
