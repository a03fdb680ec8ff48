/*
 * Turns a RecyclerView into a bindable list. The constructor gives it a linear layout and an
 * MxpRecyclerAdapter that carries the item template read from the XML attributes. Every bindable
 * property (items, click commands, template id and selector) forwards to whatever adapter is
 * current. Replacing the adapter copies the old adapter's settings into the new one wherever the
 * new one has none, so values bound earlier survive the swap.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Android.Content;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Attributes;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// A recycler view bound like a list: ItemsSource, ItemClick, ItemLongClick and the item template
    /// (local:MvxItemTemplate) go to its adapter, a MxpRecyclerAdapter unless another one is set.
    /// </summary>
    [Register("velnovel.mobile.core.controls.MxpRecyclerView")]
    public class MxpRecyclerView : RecyclerView
    {
        private const string ResAutoNamespace = "http://schemas.android.com/apk/res-auto";

        public MxpRecyclerView(Context context) : this(context, null)
        {
        }

        public MxpRecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public MxpRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            SetLayoutManager(new LinearLayoutManager(context));
            // attrs is null when the view is built from code, so the template id falls back to 0,
            // meaning no template. GetAttributeResourceValue also returns 0 when the layout sets
            // no local:MvxItemTemplate.
            Adapter = new MxpRecyclerAdapter
            {
                ItemTemplateId = attrs?.GetAttributeResourceValue(ResAutoNamespace, "MvxItemTemplate", 0) ?? 0
            };
        }

        protected MxpRecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// A new adapter takes over the items, template and commands of the old one where it has none of its own.
        /// </summary>
        public new IMxpRecyclerAdapter Adapter
        {
            get => GetAdapter() as IMxpRecyclerAdapter;
            set
            {
                var old = Adapter;
                // Nothing is copied on the first assignment (no old adapter), when clearing to
                // null, or when the same adapter is set again. The same-adapter case must be
                // skipped, or old.ItemsSource = null would wipe the items of the adapter being
                // kept.
                if (old != null && value != null && !ReferenceEquals(old, value))
                {
                    // An id of 0 counts as unset, so a template set on the new adapter wins over
                    // the old one.
                    if (value.ItemTemplateId == 0)
                        value.ItemTemplateId = old.ItemTemplateId;
                    value.ItemTemplateSelector ??= old.ItemTemplateSelector;
                    value.ItemClick ??= old.ItemClick;
                    value.ItemLongClick ??= old.ItemLongClick;
                    value.ItemsSource ??= old.ItemsSource;
                    // The old adapter drops its items after handing them over, so the items are no
                    // longer held by both adapters.
                    old.ItemsSource = null;
                }

                // The cast throws InvalidCastException when the value implements
                // IMxpRecyclerAdapter without being a RecyclerView.Adapter; a null value passes
                // through and clears the adapter.
                SetAdapter((RecyclerView.Adapter)value);
            }
        }

        [MvxSetToNullAfterBinding]
        public IEnumerable ItemsSource
        {
            get => Adapter?.ItemsSource;
            // The setters need a current IMxpRecyclerAdapter; with none, Adapter is null and they
            // throw NullReferenceException, while the getters return null or 0.
            set => Adapter.ItemsSource = value;
        }

        public ICommand ItemClick
        {
            get => Adapter?.ItemClick;
            set => Adapter.ItemClick = value;
        }

        public ICommand ItemLongClick
        {
            get => Adapter?.ItemLongClick;
            set => Adapter.ItemLongClick = value;
        }

        public int ItemTemplateId
        {
            get => Adapter?.ItemTemplateId ?? 0;
            set => Adapter.ItemTemplateId = value;
        }

        public IMxpTemplateSelector ItemTemplateSelector
        {
            get => Adapter?.ItemTemplateSelector;
            set => Adapter.ItemTemplateSelector = value;
        }
    }
}
