using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Theme;
using VelnoVel.Mobile.WorkManager.Theme;

namespace VelnoVel.Mobile.WorkManager.Controls
{
    /// <summary>
    /// StatusIndicator button.
    /// </summary>
    [Register("velnovel.mobile.workmanager.controls.StatusIndicator")]
    public class StatusIndicator
        : View
    {
        #region Fields

        private Color _circleColor;

        /// <summary>
        /// Image button control.
        /// </summary>
        private readonly AppCompatImageView _image;

        private int _drawableId;

        /// <summary>
        /// The progress.
        /// </summary>
        private int _progress;

        /// <summary>
        /// Color for drawables.
        /// </summary>
        private readonly Color _tint;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusIndicator"/> class.
        /// </summary>
        /// 
        /// <param name="context">The context.</param>
        public StatusIndicator(
            Context context)
            : this(
                context,
                null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusIndicator"/> class.
        /// </summary>
        /// 
        /// <param name="context">The context.</param>
        /// <param name="attrs"> The set of attributes.</param>
        public StatusIndicator(
            Context context,
            IAttributeSet attrs)
            : this(
                context,
                attrs,
                Resource.Attribute.StatusIndicatorStyle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusIndicator"/> class.
        /// </summary>
        /// 
        /// <param name="context">    The context.</param>
        /// <param name="attrs">      The set of attributes.</param>
        /// <param name="defStyleAttr">The style attribute.</param>
        public StatusIndicator(
            Context context,
            IAttributeSet attrs,
            int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
            // The image view is never added to the layout; it only holds the drawable that
            // DrawImage paints.
            _image = new AppCompatImageView(context);

            //Get styled attributes
            TypedArray array = Context.ObtainStyledAttributes(
                attrs,
                Resource.Styleable.StatusIndicator,
                defStyleAttr,
                0);

            try
            {
                // Each attribute has a default: stroke width 20, progress 0, bar visible, and a
                // green circle when the attribute is missing.
                ProgressBarWidth = array.GetFloat(
                    Resource.Styleable.StatusIndicator_status_indicator_progress_bar_width,
                    20);
                Progress = array.GetInt(
                    Resource.Styleable.StatusIndicator_status_indicator_progress,
                    0);
                IsProgressBarVisible = array.GetBoolean(
                    Resource.Styleable.StatusIndicator_status_indicator_visible,
                    true);
                CircleColor = array.GetColor(
                    Resource.Styleable.StatusIndicator_status_indicator_circle_color,
                    Color.Rgb(140,198,62));
                // The tint is read before DrawableId is set, because the DrawableId setter tints
                // the image with it.
                _tint = array.GetColor(
                    Resource.Styleable.StatusIndicator_status_indicator_tint_color,
                    Colors.White);
                // A missing image attribute gives 0, which equals the field's starting value, so
                // the setter skips loading any image.
                DrawableId = array.GetResourceId(
                    Resource.Styleable.StatusIndicator_status_indicator_image_drawable,
                    0);
            }
            finally
            {
                array.Recycle();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusIndicator"/> class.
        /// </summary>
        /// 
        /// <param name="javaReference">The java ref.</param>
        /// <param name="transfer"> The transfer.</param>
        protected StatusIndicator(
            IntPtr javaReference,
            JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the color of the circle.
        /// </summary>
        /// 
        /// <value>
        /// The color of the circle.
        /// </value>
        public Color CircleColor
        {
            get
            {
                return _circleColor;
            }
            set
            {
                _circleColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the drawable identifier.
        /// </summary>
        /// 
        /// <value>
        /// The drawable identifier.
        /// </value>
        public int DrawableId
        {
            get
            {
                return _drawableId;
            }
            set
            {
                // The image is loaded and tinted only when the id changes.
                if (_drawableId != value)
                {
                    _drawableId = value;
                    _image.SetImageResource(value);
                    _image.TintImage(_tint);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// 
        /// <value>
        /// The progress.
        /// </value>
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

        /// <summary>
        /// Gets or sets the width of the progress bar.
        /// </summary>
        /// 
        /// <value>
        /// The width of the progress bar.
        /// </value>
        public float ProgressBarWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is progress bar visible.
        /// </summary>
        /// 
        /// <value>
        /// <c>True</c> if this instance is progress bar visible, <c>false</c> if not.
        /// </value>
        private bool IsProgressBarVisible
        {
            get;
            set;
        }

        #endregion

        #region Protected Methods

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            // The arc is drawn first, so the filled circle drawn next covers its inner half and
            // only an outer ring shows.
            DrawProgressBar(canvas);
            DrawInnerCircle(canvas);
            DrawImage(canvas);
        }

        #endregion

        #region Private Methods

        private void DrawImage(Canvas canvas)
        {
            if (_image.Drawable == null)
            {
                return;
            }

            canvas.DrawCircleWithCenteredVectorDrawable(_image.Drawable);
        }


        private void DrawInnerCircle(Canvas canvas)
        {
            // These names are swapped: circleHeight uses Width and circleWidth uses Height, which
            // are the right and bottom edges of the oval.
            var circleHeight = Width - ProgressBarWidth;
            var circleWidth = Height - ProgressBarWidth;
            var left = ProgressBarWidth;
            var top = ProgressBarWidth;

            var oval = new RectF(left, top, circleHeight, circleWidth);

            canvas.DrawOval(
                oval,
                new Paint
                {
                    Color = CircleColor,
                    AntiAlias = true
                });
        }

        private void DrawProgressBar(Canvas canvas)
        {
            if (!IsProgressBarVisible)
            {
                return;
            }

            // These are right and bottom edges, not sizes; the rectangle is inset by the stroke
            // width on every side.
            var progressBarWidth = Width - ProgressBarWidth;
            var progressBarHeight = Height - ProgressBarWidth;

            var progressSweep = ProgressToSweepdegree();

            canvas.DrawArc(
                new RectF(
                    ProgressBarWidth,
                    ProgressBarWidth,
                    progressBarWidth,
                    progressBarHeight),
                -90,
                progressSweep,
                false,
                GetProgressPaint());
        }

        private Paint GetProgressPaint()
        {
            var progressPaint = new Paint() { AntiAlias = true };
            progressPaint.SetStyle(Paint.Style.Stroke);
            progressPaint.StrokeWidth = ProgressBarWidth;
            // The arc color follows the progress value through the theme's stress-level colors.
            progressPaint.Color = AppTheme.Instance.ColorFromStressLevel(Progress).ToNativeColor();
            return progressPaint;
        }

        private float ProgressToSweepdegree()
        {
            // Values over 100 are clamped and written back through the setter, which calls
            // Invalidate from inside Draw.
            if (Progress > 100)
            {
                Progress = 100;
            }

            // 3.6 degrees per percent maps 100 to a full circle, for example 25 gives a 90-degree
            // arc starting at the top.
            float sweepdegree = 3.6f * Progress;
            return sweepdegree;
        }
        #endregion
    }
}
