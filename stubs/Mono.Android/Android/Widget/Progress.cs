// Stand-in for Mono.Android (Android host): ProgressBar and SeekBar (a value between Min and Max; SeekBar reports changes).
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    /// <summary>
    /// ProgressBar clamps every change into Min..Max and skips a change to the same value. Only a
    /// real change reaches OnProgressRefresh, which SeekBar turns into ProgressChanged and its
    /// listener call. DragTo wraps that change in start and stop tracking calls.
    /// </summary>
    public class ProgressBar : Android.Views.View
    {
        private int _progress;
        private int _max = 100;

        public ProgressBar(Context context) : this(context, null)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            if (int.TryParse(AndroidAttr(attrs, "max"), out var max))
                _max = max;
            if (int.TryParse(AndroidAttr(attrs, "progress"), out var progress))
                _progress = Math.Clamp(progress, Min, _max);
            Indeterminate = AndroidAttr(attrs, "indeterminate") == "true";
        }

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Min is a plain property here: unlike Android, setting it neither bounds it by Max nor
        /// pulls Progress up to it.
        /// </summary>
        public int Min { get; set; }

        public int Max
        {
            get => _max;
            set
            {
                _max = Math.Max(value, Min);
                if (_progress > _max)
                    Progress = _max;
            }
        }

        public virtual int Progress
        {
            get => _progress;
            set => SetProgressInternal(value, false);
        }

        public bool Indeterminate { get; set; }

        public Drawable IndeterminateDrawable { get; set; }

        public Drawable ProgressDrawable { get; set; } = new Drawable();

        public void SetProgress(int progress, bool animate) => Progress = progress;

        internal virtual void SetProgressInternal(int value, bool fromUser)
        {
            var clamped = Math.Clamp(value, Min, _max);
            if (clamped == _progress)
                return;
            _progress = clamped;
            OnProgressRefresh(clamped, fromUser);
        }

        internal virtual void OnProgressRefresh(int progress, bool fromUser)
        {
        }
    }

    public abstract class AbsSeekBar : ProgressBar
    {
        protected AbsSeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }

    public class SeekBar : AbsSeekBar
    {
        private IOnSeekBarChangeListener _listener;

        public SeekBar(Context context) : this(context, null)
        {
        }

        public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Clickable = true;
        }

        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        public void SetOnSeekBarChangeListener(IOnSeekBarChangeListener l) => _listener = l;

        /// <summary>A user's drag to the value: start tracking, the change (fromUser), stop tracking.</summary>
        public void DragTo(int progress)
        {
            _listener?.OnStartTrackingTouch(this);
            SetProgressInternal(progress, true);
            _listener?.OnStopTrackingTouch(this);
        }

        internal override void OnProgressRefresh(int progress, bool fromUser)
        {
            ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, fromUser));
            _listener?.OnProgressChanged(this, progress, fromUser);
        }

        public interface IOnSeekBarChangeListener : IJavaObject
        {
            void OnProgressChanged(SeekBar seekBar, int progress, bool fromUser);

            void OnStartTrackingTouch(SeekBar seekBar);

            void OnStopTrackingTouch(SeekBar seekBar);
        }

        public class ProgressChangedEventArgs : EventArgs
        {
            public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser)
            {
                SeekBar = seekBar;
                Progress = progress;
                FromUser = fromUser;
            }

            public SeekBar SeekBar { get; }

            public int Progress { get; }

            public bool FromUser { get; }
        }
    }
}
