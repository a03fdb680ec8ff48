/*
 * A LinearLayout that keeps one child selected at a time. Setting SelectedItem marks that child as
 * selected, clears every other child that implements IMxpSelectableItem, and asks an enclosing
 * slider, if there is one, to focus on it. A touch selects the child under the finger. When the
 * group is attached, the first child is selected by default, and a parent implementing
 * IMxpGraphicsSlider becomes Slider. The selection survives state saving as a child index, stored
 * in a Bundle next to the base state.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using VelnoVel.Core;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace VelnoVel.Mobile.Core.Controls
{
    [Register("velnovel.mobile.core.controls.MxpSelectableGroup")]
    public class MxpSelectableGroup : LinearLayout, IMxpSelectableGroup
    {
        IMxpSelectableItem _selectedItem;

        public MxpSelectableGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public MxpSelectableGroup(Context context) : base(context)
        {
        }

        public MxpSelectableGroup(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MxpSelectableGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public MxpSelectableGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs,
                                                                                                                 defStyleAttr,
                                                                                                                 defStyleRes)
        {
        }

        public IMxpSelectableItem SelectedItem
        {
            get => _selectedItem;
            // Every assignment runs the update pass, even when the same item is assigned again.
            set
            {
                _selectedItem = value;
                UpdateSelectableGroupItems();
            }
        }

        public IMxpGraphicsSlider Slider { get; set; }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            // With no children there is nothing to select, and the slider lookup is skipped as
            // well.
            if (ChildCount == 0)
                return;

            if (Parent != null && IsOfType<IMxpGraphicsSlider>(Parent as View))
                Slider = (IMxpGraphicsSlider)Parent;

            // If the first child does not implement IMxpSelectableItem, the `as` cast yields null
            // and nothing is marked.
            if (SelectedItem == null)
                SelectedItem = GetChildAt(0) as IMxpSelectableItem;
            else
                Slider?.FocusOn(SelectedItem as View);
        }


        protected override void OnDetachedFromWindow()
        {
            // The slider is cleared here so that it is looked up again from the parent on the next
            // attach.
            Slider       = null;

            base.OnDetachedFromWindow();
        }

        protected override void OnRestoreInstanceState(IParcelable state)
        {
            Bundle bundle = null;

            if (state is Bundle parentState)
            {
                bundle = parentState.GetParcelable("instanceState") as Bundle;
                
                // If the selected item was not a child when state was saved, the stored index is
                // -1, GetChildAt then returns null, and the update pass does nothing.
                int position = parentState.GetInt("selectedIndex");
                
                SelectedItem = GetChildAt(position) as IMxpSelectableItem;
            }

            base.OnRestoreInstanceState(bundle);
        }

        protected override IParcelable OnSaveInstanceState()
        {
            Bundle state = new Bundle();
            
            state.PutParcelable("instanceState", base.OnSaveInstanceState());

            var indexOf = IndexOfChild((View)SelectedItem);
            
            state.PutInt("selectedIndex", indexOf);

            return state;
        }

        /// <summary>
        /// The check passes only when T appears exactly in the interface list that ReflectionTools
        /// returns for the view's runtime type.
        /// </summary>
        bool IsOfType<T>(View view)
        {
            var interfaces = ReflectionTools.GetInterfaces(view.GetType());

            foreach (var i in interfaces)
            {
                if (i == typeof(T))
                    return true;
            }

            return false;
        }

        void UpdateSelectableGroupItems()
        {
            if (SelectedItem == null)
                return;

            SelectedItem.IsSelected = true;

            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);

                // Children without the interface are skipped instead of cast.
                if (!IsOfType<IMxpSelectableItem>(child) || child == SelectedItem)
                    continue;

                ((IMxpSelectableItem)child).IsSelected = false;

            }

            Slider?.FocusOn(SelectedItem as View);
        }


        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Down selects the item under the finger but returns false, so the child still
            // receives the gesture. Move returns true, which hands the rest of the gesture to this
            // group, and the child then receives a cancel.
            switch (ev.ActionMasked)
            {
                case MotionEventActions.Down:
                    var x = (int)ev.GetX();
                    var y = (int)ev.GetY();

                    var view = GetChildAt(x, y);
                    
                    if (view != null && IsOfType<IMxpSelectableItem>(view))
                        SelectedItem = view as IMxpSelectableItem;
                    
                    return false;
           
                case MotionEventActions.Cancel:
                    return false;
                
                case MotionEventActions.Move:
                    return true;
                
                default:
                    return base.OnInterceptTouchEvent(ev);
            }
        }

        /// <summary>
        /// Hit rects are in this view's coordinates, the same space as the touch point. The first
        /// child in index order whose rect contains the point wins. For example, with children
        /// spanning x 0–100 and 100–200, x=100 hits the second child, because Rect.Contains
        /// excludes the right edge.
        /// </summary>
        public View GetChildAt(int x, int y)
        {
            for (int i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var hitRect = new Rect();

                child.GetHitRect(hitRect);

                if (hitRect.Contains(x, y))
                    return child;
            }
            return null;
        }
    }
}
