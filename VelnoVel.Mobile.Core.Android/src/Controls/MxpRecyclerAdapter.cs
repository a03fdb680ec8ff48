/*
 * Feeds a RecyclerView from any bound IEnumerable. The adapter inflates each row from a layout
 * picked by ItemTemplateId or by the template selector's view type. It gives each row holder its
 * own binding context with the item as DataContext, and it turns the collection's change events
 * into item-range notifications on the UI thread. Holders run ItemClick and ItemLongClick with
 * their item. MxpRecyclerAdapter adds a single empty row when a layout for it is set and there are
 * no items.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace VelnoVel.Mobile.Core.Controls
{
    /// <summary>
    /// Recycler adapter over a bound ItemsSource: each item gets a view inflated from its template (ItemTemplateId,
    /// or the layout the ItemTemplateSelector picks for its view type) and bound to the item; collection changes
    /// become item notifications. ItemClick and ItemLongClick run with the item as parameter.
    /// </summary>
    public class MxpMvxRecyclerAdapter : RecyclerView.Adapter, IMxpRecyclerAdapter
    {
        private IEnumerable _itemsSource;
        private IMxpTemplateSelector _itemTemplateSelector;
        private int _itemTemplateId;
        private bool _pauseNotifyCollectionChanged;

        public MxpMvxRecyclerAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public MxpMvxRecyclerAdapter(IMvxAndroidBindingContext bindingContext)
        {
            BindingContext = bindingContext;
        }

        protected MxpMvxRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ICommand ItemClick { get; set; }

        public ICommand ItemLongClick { get; set; }

        [MvxSetToNullAfterBinding]
        public virtual IEnumerable ItemsSource
        {
            get => _itemsSource;
            set => SetItemsSource(value);
        }

        public IMxpTemplateSelector ItemTemplateSelector
        {
            get => _itemTemplateSelector;
            set
            {
                _itemTemplateSelector = value;
                // A selector with no layout of its own (id 0) takes the adapter's; a selector that
                // already has an id keeps it.
                if (value != null && value.ItemTemplateId == 0)
                    value.ItemTemplateId = _itemTemplateId;
                // A full refresh, because the view types and layouts of existing rows may now
                // differ.
                NotifyDataSetChanged();
            }
        }

        public int ItemTemplateId
        {
            // The selector's id wins when there is a selector; the setter writes both, so they
            // stay in step.
            get => _itemTemplateSelector?.ItemTemplateId ?? _itemTemplateId;
            set
            {
                _itemTemplateId = value;
                if (_itemTemplateSelector != null)
                    _itemTemplateSelector.ItemTemplateId = value;
                NotifyDataSetChanged();
            }
        }

        public int EmptyViewLayoutId { get; set; }

        /// <summary>
        /// While true, collection changes are not passed on; setting it back to false refreshes every item.
        /// </summary>
        public bool PauseNotifyCollectionChanged
        {
            get => _pauseNotifyCollectionChanged;
            set
            {
                _pauseNotifyCollectionChanged = value;
                if (!value)
                    NotifyDataSetChanged();
            }
        }

        public override int ItemCount => _itemsSource.Count();

        protected IMvxAndroidBindingContext BindingContext { get; }

        public virtual object GetItem(int position) => _itemsSource.ElementAt(position);

        /// <summary>
        /// Without a selector every row has view type 0 and shares one layout.
        /// </summary>
        public override int GetItemViewType(int position) =>
            _itemTemplateSelector?.GetItemViewType(GetItem(position)) ?? 0;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Each holder gets its own binding context, sharing the adapter's layout inflater
            // holder, so the bindings of one row never see another row's item.
            var itemBindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext?.LayoutInflaterHolder);
            var view = InflateViewForHolder(parent, viewType, itemBindingContext);
            return new MxpRecyclerViewHolder(view, itemBindingContext)
            {
                Click = ItemClick,
                LongClick = ItemLongClick
            };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = (MxpRecyclerViewHolder)holder;
            // The commands are assigned again on every bind, because ItemClick or ItemLongClick
            // may have changed since the holder was created.
            viewHolder.Click = ItemClick;
            viewHolder.LongClick = ItemLongClick;
            // Setting DataContext rebinds the inflated row to the item at this position.
            viewHolder.DataContext = GetItem(position);
        }

        public override void OnViewAttachedToWindow(Java.Lang.Object holder)
        {
            // The base runs first on attach and last on detach and recycle, so the holder's hooks
            // sit inside the base handling.
            base.OnViewAttachedToWindow(holder);
            (holder as IMxpRecyclerViewHolder)?.OnAttachedToWindow();
        }

        public override void OnViewDetachedFromWindow(Java.Lang.Object holder)
        {
            (holder as IMxpRecyclerViewHolder)?.OnDetachedFromWindow();
            base.OnViewDetachedFromWindow(holder);
        }

        public override void OnViewRecycled(Java.Lang.Object holder)
        {
            (holder as IMxpRecyclerViewHolder)?.OnViewRecycled();
            base.OnViewRecycled(holder);
        }

        protected virtual View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // With a selector the view type maps to a layout; otherwise every row uses
            // ItemTemplateId.
            var layoutId = _itemTemplateSelector != null ? _itemTemplateSelector.GetItemLayoutId(viewType) : _itemTemplateId;
            return bindingContext.BindingInflate(layoutId, parent, false);
        }

        protected virtual void SetItemsSource(IEnumerable value)
        {
            // Setting the same collection again does nothing, so it is not subscribed twice.
            if (ReferenceEquals(_itemsSource, value))
                return;
            // The old collection is unsubscribed first, so its later changes no longer reach this
            // adapter.
            if (_itemsSource is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnItemsSourceCollectionChanged;
            _itemsSource = value;
            if (_itemsSource is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnItemsSourceCollectionChanged;
            NotifyDataSetChanged();
        }

        protected virtual void OnItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_pauseNotifyCollectionChanged)
                return;
            var dispatcher = Mxp.Dispatcher;
            // Changes raised off the UI thread are posted to it. With no dispatcher they are
            // passed on directly on the current thread.
            if (dispatcher != null && !dispatcher.IsOnUIThread)
                dispatcher.BeginInvoke(() => NotifyCollectionChanged(e));
            else
                NotifyCollectionChanged(e);
        }

        private void NotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Adding 2 items at index 5 gives inserted(5, 2); the other cases use the old
                    // or new index in the same way.
                    NotifyItemRangeInserted(e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    NotifyItemRangeRemoved(e.OldStartingIndex, e.OldItems.Count);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    NotifyItemRangeChanged(e.NewStartingIndex, e.NewItems.Count);
                    break;
                case NotifyCollectionChangedAction.Move:
                    // Move passes a single pair of positions, from OldStartingIndex to
                    // NewStartingIndex.
                    NotifyItemMoved(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    // Reset and any other action refresh every row.
                    NotifyDataSetChanged();
                    break;
            }
        }
    }

    /// <summary>
    /// The recycler adapter of the app's lists: with an EmptyViewLayoutId and no items it shows one empty row instead.
    /// </summary>
    public class MxpRecyclerAdapter : MxpMvxRecyclerAdapter
    {
        public MxpRecyclerAdapter()
        {
        }

        public MxpRecyclerAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected MxpRecyclerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public enum ViewType
        {
            Item = 0,
            /// <summary>
            /// A separate view type for the empty row, so the recycler keeps its holder apart from
            /// item holders as long as no selector returns -1000.
            /// </summary>
            ErrorMessage = -1000
        }

        /// <summary>
        /// With items, or with no EmptyViewLayoutId, the adapter behaves as its base.
        /// </summary>
        public bool IsShowingEmptyView => EmptyViewLayoutId != 0 && ItemsSource.Count() == 0;

        /// <summary>
        /// No items with an empty layout gives a count of 1, the empty row; with 3 items the count
        /// is 3.
        /// </summary>
        public override int ItemCount => IsShowingEmptyView ? 1 : base.ItemCount;

        /// <summary>
        /// The empty row is bound to a null DataContext.
        /// </summary>
        public override object GetItem(int position) => IsShowingEmptyView ? null : base.GetItem(position);

        public override int GetItemViewType(int position) =>
            IsShowingEmptyView ? (int)ViewType.ErrorMessage : base.GetItemViewType(position);

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Decided by IsShowingEmptyView rather than by the view type passed in.
            return IsShowingEmptyView
                ? bindingContext.BindingInflate(EmptyViewLayoutId, parent, false)
                : base.InflateViewForHolder(parent, viewType, bindingContext);
        }
    }

    public class MxpRecyclerViewHolder : RecyclerView.ViewHolder, IMxpRecyclerViewHolder
    {
        public MxpRecyclerViewHolder(View itemView, IMvxAndroidBindingContext bindingContext) : base(itemView)
        {
            BindingContext = bindingContext;
            // Subscribed once per holder. The item a click concerns is read from DataContext at
            // click time, so recycling needs no new subscription.
            itemView.Click += OnItemViewClick;
            itemView.LongClick += OnItemViewLongClick;
        }

        protected MxpRecyclerViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MvvmCross.Binding.BindingContext.IMvxBindingContext BindingContext { get; set; }

        public int Id { get; set; }

        public object DataContext
        {
            get => BindingContext.DataContext;
            set => BindingContext.DataContext = value;
        }

        public ICommand Click { get; set; }

        public ICommand LongClick { get; set; }

        public virtual void OnAttachedToWindow()
        {
        }

        public virtual void OnDetachedFromWindow()
        {
        }

        public virtual void OnViewRecycled()
        {
            // Drops the old item, so a recycled row holds no bindings to it until the next bind.
            DataContext = null;
        }

        private void OnItemViewClick(object sender, EventArgs e) => Execute(Click);

        private void OnItemViewLongClick(object sender, View.LongClickEventArgs e)
        {
            // Marked handled only when a long-click command is set, so without one the long press
            // is left unconsumed.
            e.Handled = LongClick != null;
            Execute(LongClick);
        }

        private void Execute(ICommand command)
        {
            var item = DataContext;
            // Both commands get the row's item as their parameter and run only when CanExecute
            // agrees for it.
            if (command != null && command.CanExecute(item))
                command.Execute(item);
        }
    }

    /// <summary>
    /// Picks the template of each item from its type: SelectItemViewType gives the view type, GetItemLayoutId its layout.
    /// </summary>
    public abstract class MxpTemplateSelector<TItem> : IMxpTemplateSelector
        where TItem : class
    {
        /// <summary>
        /// The default layout, which the adapter fills in when this is 0.
        /// </summary>
        public int ItemTemplateId { get; set; }

        public abstract int GetItemLayoutId(int fromViewType);

        /// <summary>
        /// Items that are not TItem reach SelectItemViewType as null, so it must handle null.
        /// </summary>
        public int GetItemViewType(object forItemObject) => SelectItemViewType(forItemObject as TItem);

        protected abstract int SelectItemViewType(TItem forItemObject);
    }
}
