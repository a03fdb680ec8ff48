/*
 * A custom Android view that shows a description, an integer value and, when selected, a
 * background image. The constructor inflates its layout and pushes XML attribute values through
 * the public properties. The IsSelected setter stores a flag and calls UpdateColors every time,
 * which recolors the value text and swaps the image holder background.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;

namespace VelnoVel.Mobile.WorkManager.Controls
{
    [Register("velnovel.mobile.workmanager.controls.TearDrop")]
    public class TearDrop : LinearLayout
    {
        private readonly TextView _description;
        private readonly TextView _value;
        private bool _isSelected;

        private readonly FrameLayout _imageHolder;

        /// <summary>
        /// On this runtime wrapping path nothing is inflated, so the child view fields stay null.
        /// </summary>
        protected TearDrop(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public TearDrop(Context context) : this(context, null)
        {
        }

        public TearDrop(Context context, IAttributeSet attrs) : this(context, attrs, 2130968598)
        {
        }

        public TearDrop(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            ((LayoutInflater) Context.GetSystemService("layout_inflater"))
                .Inflate(Resource.Layout.tear_drop, this);

            _imageHolder = FindViewById<FrameLayout>(Resource.Id.image_holder);

            _description = FindViewById<TextView>(Resource.Id.text);
            _value = FindViewById<TextView>(Resource.Id.textValue);

            // The TypedArray is recycled in finally even if a read throws.
            var a = Context.ObtainStyledAttributes(attrs, Resource.Styleable.TearDrop, defStyleAttr, 0);

            try
            {
                // Order matters here: the IsSelected setter applies SelectedImage at once, so
                // assigning the image first keeps a selected drop from getting a null background.
                SelectedImage = a.GetDrawable(Resource.Styleable.TearDrop_tear_drop_selected_image);
                Description = a.GetString(Resource.Styleable.TearDrop_tear_drop_description);
                Value = a.GetInt(Resource.Styleable.TearDrop_tear_drop_value, 0);
                IsSelected = a.GetBoolean(Resource.Styleable.TearDrop_tear_drop_is_selected, false);
            }
            finally
            {
                a.Recycle();
            }
        }

        /// <summary>
        /// Setting this alone does not redraw; the image appears on the next IsSelected set or
        /// UpdateColors call.
        /// </summary>
        public Drawable SelectedImage { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                UpdateColors();
            }
        }

        public string Description
        {
            get => _description.Text;
            set => _description.Text = value;
        }

        public int Value
        {
            // Yields 0 when the text is empty or not an integer.
            get => int.TryParse(_value.Text, out var result) ? result : 0;
            set => _value.Text = value.ToString(CultureInfo.CurrentCulture);
        }

        public void UpdateColors()
        {
            // The value text is grey unless the drop is selected, when it takes the accent color.
            var color = ContextCompat.GetColor(Context, Resource.Color.material_grey_400);
            if (IsSelected)
            {
                color = ContextCompat.GetColor(Context, Resource.Color.colorAccent);
                _imageHolder.Background = SelectedImage;
            }
            else
            {
                _imageHolder.Background = null;
            }

            _value.SetTextColor(new Color(color));
        }
    }
}
