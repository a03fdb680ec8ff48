// Stand-in for Mono.Android (Android host): Spinner, which shows one item of its adapter; selecting another raises
// ItemSelected.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// AdapterView and Spinner track only a selected position. Unlike Android, setting Adapter
    /// selects and reports nothing. ItemSelected gets a null view and uses the position as the id.
    /// </summary>
    public interface IAdapter : IJavaObject
    {
        int Count { get; }

        Java.Lang.Object GetItem(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
    }

    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }

            public View View { get; }

            public int Position { get; }

            public long Id { get; }
        }
    }

    public class Spinner : AdapterView
    {
        public Spinner(Context context) : this(context, null)
        {
        }

        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ISpinnerAdapter Adapter { get; set; }

        public int SelectedItemPosition { get; private set; } = InvalidPosition;

        public Java.Lang.Object SelectedItem =>
            Adapter != null && SelectedItemPosition >= 0 && SelectedItemPosition < Adapter.Count ? Adapter.GetItem(SelectedItemPosition) : null;

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        /// <summary>Selects the item at position (a user's choice goes the same way); a change raises ItemSelected.</summary>
        public void SetSelection(int position)
        {
            if (position == SelectedItemPosition)
                return;
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, null, position, position));
        }
    }
}
