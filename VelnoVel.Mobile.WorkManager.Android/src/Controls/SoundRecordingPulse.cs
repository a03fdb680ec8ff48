/*
 * Custom-drawn circular record button that paints one of three looks, chosen by ScreenStep, and
 * turns a click into one of three commands. The constructor converts fixed dp sizes to pixels,
 * sets the colors, and loads two icon resources from styled attributes into image views that only
 * hold the drawables. OnLayout stores the centre point that every draw helper uses. The setters
 * for amplitude, progress, colors, step and icon ids each call Invalidate, so Draw repaints with
 * the new values. While recording, Amplitude scales a translucent circle between the inner
 * circle's edge and half the view's width, and Progress drives a white arc around the inner
 * circle.
 */
using System;
using System.Windows.Input;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Theme;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Controls
{

    /// <summary>
    /// Registers the managed class under this Java name so layout XML can reference the view by it.
    /// </summary>
    [Register("velnovel.mobile.workmanager.controls.SoundRecordingPulse")]

    public class SoundRecordingPulse : View
    {
        #region Fields

        /// <summary>
        /// Loudness on a 0 to 100 scale read by DrawOuterCircle; 0 keeps the pulse at the inner
        /// circle's edge, and values above 100 push it past half the view's width.
        /// </summary>
        private int _amplitude;

        /// <summary>
        /// Centre coordinates in pixels, set in OnLayout from the view's size and shared by every
        /// draw helper; before the first layout both are 0.
        /// </summary>
        private float _circleCenterX;

        private float _circleCenterY;

        private Color _innerCircleColor;

        private readonly int _innerCircleHeight;

        /// <summary>
        /// Inner circle size in pixels, fixed at construction from 72 dp; the radius is half the
        /// width, e.g. 72 dp at density 2 gives 144 px and a 72 px radius.
        /// </summary>
        private readonly float _innerCircleRadius;

        private readonly int _innerCircleWidth;

        private Color _outerCircleColor;

        /// <summary>
        /// These image views are never placed in a layout; they only hold the resolved,
        /// white-tinted drawables that the draw helpers paint.
        /// </summary>
        private readonly AppCompatImageView _playImage;
        private int _playImageId;

        private int _progress;

        /// <summary>
        /// Stroke width of the progress arc in pixels, converted from 2 dp.
        /// </summary>
        private readonly float _progressBarWidth;

        private SoundRecordingScreenStep _screenStep;

        private readonly AppCompatImageView _stopRecordImage;
        private int _stopRecordImageId;

        #endregion

        #region Constructors

        public SoundRecordingPulse(Context context)
            : this(context, null)
        {

        }

        /// <summary>
        /// Passes the view's style attribute so the theme can supply the icon resources read in the
        /// three-argument constructor.
        /// </summary>
        public SoundRecordingPulse(Context context, IAttributeSet attrs)
            : this(context, attrs, Resource.Attribute.SoundRecordingPulseStyle)
        {

        }

        public SoundRecordingPulse(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            // The image holders must exist before StopRecordImageId and PlayImageId are assigned
            // below, because those setters load drawables into them.
            _stopRecordImage = new AppCompatImageView(context);
            _playImage = new AppCompatImageView(context);

            InnerCircleColor = Colors.Red400;

            _innerCircleWidth = ConvertDpToPixels(72);
            _innerCircleHeight = ConvertDpToPixels(72);
            _innerCircleRadius = (float)_innerCircleWidth / 2;

            OuterCircleColor = Color.ParseColor("#504FC3F7");

            _progressBarWidth = ConvertDpToPixels(2);
            IsProgressBarVisible = true;

            // Values fall back to the default style attribute and then to the built-in icons; the
            // typed array is recycled in finally even if a lookup throws.
            var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.SoundRecordingPulse, defStyleAttr, 0);
            try
            {
                StopRecordImageId = a.GetResourceId(
                    Resource.Styleable.SoundRecordingPulse_sound_recording_pulse_stop_record_image,
                    Resource.Drawable.ic_recording);
                PlayImageId = a.GetResourceId(
                    Resource.Styleable.SoundRecordingPulse_sound_recording_pulse_play_image,
                    Resource.Drawable.ic_play_solo_light_small);
            }
            finally
            {
                a.Recycle();
            }
        }

        /// <summary>
        /// Runtime wrapper for an existing Java instance; it skips all field setup, so the sizes
        /// and image holders stay unset.
        /// </summary>
        protected SoundRecordingPulse(
            IntPtr javaReference,
            JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Each assignment schedules a redraw, so pushing a stream of amplitude samples animates
        /// the pulse.
        /// </summary>
        public int Amplitude
        {
            get
            {
                return _amplitude;
            }
            set
            {
                _amplitude = value;
                Invalidate();
            }
        }

        public Color InnerCircleColor
        {
            get
            {
                return _innerCircleColor;
            }
            set
            {
                _innerCircleColor = value;
                Invalidate();
            }
        }

        public Color OuterCircleColor
        {
            get
            {
                return _outerCircleColor;
            }
            set
            {
                _outerCircleColor = value;
                Invalidate();
            }
        }

        public ICommand PlayCommand
        {
            get;
            set;
        }

        /// <summary>
        /// The resource is loaded and tinted on every assignment, even when the id is unchanged.
        /// </summary>
        public int PlayImageId
        {
            get
            {
                return _playImageId;
            }
            set
            {
                _playImageId = value;
                _playImage.SetImageResource(value);
                _playImage.TintImage(Colors.White);
                Invalidate();
            }
        }

        /// <summary>
        /// Percent of the full circle covered by the arc while recording; ProgressToSweepdegree
        /// clamps values above 100.
        /// </summary>
        public int Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                _progress = value;
                Invalidate();
            }
        }

        private bool IsProgressBarVisible
        {
            get;
            set;
        }

        public SoundRecordingScreenStep ScreenStep
        {
            get
            {
                return _screenStep;
            }
            set
            {
                _screenStep = value;
                Invalidate();
            }
        }

        public ICommand StartRecordCommand
        {
            get;
            set;
        }

        public int StopRecordImageId
        {
            get
            {
                return _stopRecordImageId;
            }
            set
            {
                _stopRecordImageId = value;
                _stopRecordImage.SetImageResource(value);
                _stopRecordImage.TintImage(Colors.White);
                Invalidate();
            }
        }

        public ICommand StopRecordingCommand
        {
            get;
            set;
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Helpers paint in call order, each over the last, so reordering changes what is visible;
        /// an unknown step draws only the base view.
        /// </summary>
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            switch (ScreenStep)
            {
                case SoundRecordingScreenStep.Initial:
                    // Shadow, then border, then the white disc, with a small red dot on top.
                    DrawStartOuterCircleShadow(canvas);
                    DrawStartOuterCircleBorder(canvas);
                    DrawStartOuterCircle(canvas);
                    DrawStartInnerCircle(canvas);
                    break;
                case SoundRecordingScreenStep.Recording:
                    // The amplitude circle is painted first so the border, shadow and inner circle
                    // cover its centre and only the ring beyond them shows.
                    DrawOuterCircle(canvas);
                    DrawStartOuterCircleBorder(canvas);
                    DrawStartOuterCircleShadow(canvas);
                    DrawInnerCircle(canvas);
                    DrawImage(canvas);
                    DrawProgressBar(canvas);
                    break;
                case SoundRecordingScreenStep.RecordingStopped:
                    // The stopped step shows the blue disc and play icon, with no amplitude circle
                    // or progress arc.
                    DrawStartOuterCircleBorder(canvas);
                    DrawStartOuterCircleShadow(canvas);
                    DrawStopCircle(canvas);
                    DrawPlayImage(canvas);
                    break;
                default:
                    break;
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Click is wired only while attached and removed on detach, so a detached view does
            // not keep the handler.
            Click += OnClick;
        }

        protected override void OnDetachedFromWindow()
        {
            Click -= OnClick;
            base.OnDetachedFromWindow();
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            // The centre is half the laid-out size, e.g. 200 x 200 px gives (100, 100).
            _circleCenterX = (float)Width / 2;
            _circleCenterY = (float)Height / 2;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Uses the application's default display density rather than this view's context and
        /// rounds to the nearest pixel: 2 dp at density 2.75 gives 5.5 + 0.5 = 6 px.
        /// </summary>
        private static int ConvertDpToPixels(float dpValue)
        {
            var metrics = new DisplayMetrics();
            IWindowManager windowManager = Android.App.Application
                .Context.GetSystemService(Context.WindowService)
                .JavaCast<IWindowManager>();
            windowManager.DefaultDisplay.GetMetrics(metrics);
            float logicalDensity = metrics.Density;

            return (int)(dpValue * logicalDensity + 0.5f);
        }

        private void DrawImage(Canvas canvas)
        {
            // Skipped when the resource did not resolve to a drawable.
            if (_stopRecordImage.Drawable == null)
            {
                return;
            }

            canvas.DrawCircleWithCenteredVectorDrawable(_stopRecordImage.Drawable);
        }

        private void DrawInnerCircle(Canvas canvas)
        {
            var paintBlue = new Paint
            {
                Color = InnerCircleColor,
                AntiAlias = true
            };

            canvas.DrawCircle(_circleCenterX, _circleCenterY, _innerCircleRadius, paintBlue);
        }

        private void DrawOuterCircle(Canvas canvas)
        {
            // The radius interpolates between the inner radius and half the view width: with width
            // 200 px, inner radius 72 px and Amplitude 50, it is 0.5 * 28 + 72 = 86 px.
            var outerCircleRadius = (float)Width / 2;
            float bottomRadius = (float)_innerCircleWidth / 2;
            var outerRadius = (Amplitude / 100.0f) * (outerCircleRadius - bottomRadius) + bottomRadius;
            var outerPaintBlue = new Paint
            {
                Color = OuterCircleColor,
                AntiAlias = true
            };
            canvas.DrawCircle(_circleCenterX, _circleCenterY, outerRadius, outerPaintBlue);
        }

        private void DrawPlayImage(Canvas canvas)
        {
            if (_playImage.Drawable == null)
            {
                return;
            }

            canvas.DrawCircleWithCenteredVectorDrawable(_playImage.Drawable);
        }

        private void DrawProgressBar(Canvas canvas)
        {
            if (!IsProgressBarVisible)
            {
                return;
            }

            // The arc's box is inset 1 px from the inner circle's edge and sized inner width minus
            // stroke plus 2, e.g. 144 - 4 + 2 = 142 px, so the stroke straddles the inner circle's
            // rim.
            var left = _circleCenterX - _innerCircleRadius + Convert.ToInt32(1);
            var top = _circleCenterY - _innerCircleRadius + Convert.ToInt32(1);
            var progressBarWidth = _innerCircleWidth - _progressBarWidth + (Convert.ToInt32(1) * 2);
            var progressBarHeight = _innerCircleHeight - _progressBarWidth + (Convert.ToInt32(1) * 2);

            var progressSweep = ProgressToSweepdegree();

            // The arc starts at -90 degrees, the top of the circle, and sweeps clockwise.
            canvas.DrawArc(
                new RectF(
                    left,
                    top,
                    left + progressBarWidth,
                    top + progressBarHeight),
                -90,
                progressSweep,
                false,
                GetProgressPaint());
        }

        private void DrawStartInnerCircle(Canvas canvas)
        {
            // The red dot's radius is 12 dp, converted to pixels again on every draw.
            var innerRadius = ConvertDpToPixels(12);
            var innerRedColor = Colors.Red400;

            canvas.DrawCircle(
                _circleCenterX,
                _circleCenterY,
                innerRadius,
                new Paint
                {
                    Color = innerRedColor,
                    AntiAlias = true
                });
        }

        private void DrawStartOuterCircle(Canvas canvas)
        {
            var color = Colors.White;

            canvas.DrawCircle(
                _circleCenterX,
                _circleCenterY,
                _innerCircleRadius,
                new Paint { Color = color, AntiAlias = true });
        }

        private void DrawStartOuterCircleBorder(Canvas canvas)
        {
            var borderColor = Color.ParseColor("#E4E4E4");
            // The border extends 4 px, not dp, beyond the inner circle on each side.
            var borderRadius = _innerCircleRadius + 4;

            canvas.DrawCircle(
                _circleCenterX, 
                _circleCenterY, 
                borderRadius, 
                new Paint { Color = borderColor, AntiAlias = true });
        }

        private void DrawStartOuterCircleShadow(Canvas canvas)
        {
            // Ten circles, each shifted 1 to 10 px downward with alpha 255 - 25i (230 at i = 1
            // down to 5 at i = 10), build a fading shadow below the disc.
            for (int i = 1; i <= 10; i++)
            {
                var alpha = 255 - (i * 25);

                var shadowColor = new Color(228, 228, 228, alpha);
                var shadowRadius = _innerCircleRadius + 4;
                var shadowY = _circleCenterY + i;

                canvas.DrawCircle(_circleCenterX,
                    shadowY,
                    shadowRadius,
                    new Paint { Color = shadowColor, AntiAlias = true }
                );
            }
        }

        private void DrawStopCircle(Canvas canvas)
        {
            var darkerBlue = Color.ParseColor("#4FC3F7");
            canvas.DrawCircle(
                _circleCenterX,
                _circleCenterY,
                _innerCircleRadius,
                new Paint { Color = darkerBlue, AntiAlias = true });
        }

        /// <summary>
        /// Stroke style draws only the ring outline, in white at the 2 dp width.
        /// </summary>
        private Paint GetProgressPaint()
        {
            var progressPaint = new Paint()
            {
                AntiAlias = true
            };

            progressPaint.SetStyle(Paint.Style.Stroke);
            progressPaint.StrokeWidth = _progressBarWidth;
            progressPaint.Color = Color.ParseColor("#FFFFFF");

            return progressPaint;
        }

        private float ProgressToSweepdegree()
        {
            // Values over 100 are written back through the property, which also calls Invalidate;
            // 25 maps to 90 degrees and 100 to a full 360.
            if (Progress > 100)
            {
                Progress = 100;
            }

            float sweepdegree = 3.6f * Progress;
            return sweepdegree;
        }

        #endregion

        #region Handlers

        /// <summary>
        /// The command for the current step runs with a null parameter and without a null check, so
        /// each command must be assigned before a click in its step.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            switch (ScreenStep)
            {
                case SoundRecordingScreenStep.Initial:
                    StartRecordCommand.Execute(null);
                    break;
                case SoundRecordingScreenStep.Recording:
                    StopRecordingCommand.Execute(null);
                    break;
                case SoundRecordingScreenStep.RecordingStopped:
                    PlayCommand.Execute(null);
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
