// Stand-in for Mono.Android (Android host): key and touch events, gravity flags.
using System;

namespace Android.Views
{
    public enum Keycode
    {
        Unknown = 0,
        Back = 4,
        Enter = 66,
        Menu = 82,
        Search = 84
    }

    public enum KeyEventActions
    {
        Down = 0,
        Up = 1
    }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code)
        {
            Action = action;
            KeyCode = code;
        }

        public KeyEventActions Action { get; }

        public Keycode KeyCode { get; }

        public bool IsCanceled { get; internal set; }

        public bool IsTracking { get; private set; }

        public void StartTracking() => IsTracking = true;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        private readonly float _x;
        private readonly float _y;

        private MotionEvent(MotionEventActions action, float x, float y)
        {
            Action = action;
            _x = x;
            _y = y;
        }

        public MotionEventActions Action { get; }

        public MotionEventActions ActionMasked => Action;

        /// <summary>
        /// downTime, eventTime and metaState are discarded, and Recycle does nothing, unlike
        /// Android's pooled events.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) => new MotionEvent(action, x, y);

        public float GetX() => _x;

        public float GetY() => _y;

        public float RawX => _x;

        public float RawY => _y;

        public void Recycle()
        {
        }
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterHorizontal = 1,
        CenterVertical = 16,
        Center = 17,
        Start = 8388611,
        End = 8388613,
        FillHorizontal = 7,
        FillVertical = 112
    }
}
