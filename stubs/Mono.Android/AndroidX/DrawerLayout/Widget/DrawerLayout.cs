// Stand-in for AndroidX.DrawerLayout (Android host): DrawerLayout keeps which drawer (start/end child) is open.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        public const int LockModeUnlocked = 0;
        public const int LockModeLockedClosed = 1;
        public const int LockModeLockedOpen = 2;

        private readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();
        private readonly HashSet<View> _open = new HashSet<View>();
        private int _lockMode;

        public DrawerLayout(Context context) : this(context, null)
        {
        }

        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected DrawerLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        public void RemoveDrawerListener(IDrawerListener listener) => _listeners.Remove(listener);

        public void SetDrawerLockMode(int lockMode)
        {
            _lockMode = lockMode;
            // Only LockModeLockedClosed has an effect here. In AndroidX, LockModeLockedOpen also
            // opens the drawer.
            if (lockMode == LockModeLockedClosed)
                CloseDrawers();
        }

        /// <summary>
        /// The edge is ignored, so one lock mode covers both drawers. AndroidX keeps a lock mode
        /// for each edge.
        /// </summary>
        public void SetDrawerLockMode(int lockMode, int edgeGravity) => SetDrawerLockMode(lockMode);

        public int GetDrawerLockMode(int edgeGravity) => _lockMode;

        public void OpenDrawer(int gravity) => OpenDrawer(FindDrawer(gravity));

        public void OpenDrawer(View drawerView)
        {
            // A gravity with no matching drawer returns here without error. AndroidX throws when
            // no drawer has that gravity.
            if (drawerView == null || !_open.Add(drawerView))
                return;
            // The listeners hear Opened at once, with no slide or state-change calls. AndroidX
            // reports those calls as the drawer moves.
            foreach (var l in _listeners.ToArray())
                l.OnDrawerOpened(drawerView);
        }

        public void CloseDrawer(int gravity) => CloseDrawer(FindDrawer(gravity));

        public void CloseDrawer(View drawerView)
        {
            if (drawerView == null || !_open.Remove(drawerView))
                return;
            foreach (var l in _listeners.ToArray())
                l.OnDrawerClosed(drawerView);
        }

        public void CloseDrawers()
        {
            foreach (var drawer in new List<View>(_open))
                CloseDrawer(drawer);
        }

        public bool IsDrawerOpen(int gravity) => FindDrawer(gravity) is { } d && _open.Contains(d);

        public bool IsDrawerOpen(View drawer) => _open.Contains(drawer);

        public bool IsDrawerVisible(int gravity) => IsDrawerOpen(gravity);

        public bool IsDrawerVisible(View drawer) => IsDrawerOpen(drawer);

        /// <summary>The child whose layout_gravity is start/left (8388611, 3) or end/right (8388613, 5).</summary>
        private View FindDrawer(int gravity)
        {
            var wantEnd = (gravity & 0x7) == 5;
            for (var i = 0; i < ChildCount; i++)
            {
                var child = GetChildAt(i);
                var g = (child.LayoutParameters as LayoutParams)?.Gravity ?? 0;
                if (g == 0)
                    continue;
                if (((g & 0x7) == 5) == wantEnd)
                    return child;
            }

            return null;
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height)
            {
            }

            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var gravity = AndroidAttr(attrs, "layout_gravity");
                // Only these four words are read. Any other or combined gravity gives 0, so
                // FindDrawer never picks that child as a drawer.
                Gravity = gravity switch
                {
                    "start" or "left" => (int)GravityFlags.Start,
                    "end" or "right" => (int)GravityFlags.End,
                    _ => 0
                };
            }

            public int Gravity { get; set; }
        }

        public interface IDrawerListener : IJavaObject
        {
            void OnDrawerClosed(View drawerView);

            void OnDrawerOpened(View drawerView);

            void OnDrawerSlide(View drawerView, float slideOffset);

            void OnDrawerStateChanged(int newState);
        }
    }
}
