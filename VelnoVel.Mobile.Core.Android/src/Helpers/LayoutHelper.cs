using Android.Content;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Helpers
{
    /// <summary>
    /// Helper utility methods for <see cref="Android.Views.Layout"/> functions.
    /// </summary>
    public static class LayoutHelper
    {
        /// <summary>
        /// Adds the view from a layout to the specified <see cref="FrameLayout"/>.
        /// </summary>
        /// <param name="frameLayout">The frame layout.</param>
        /// <param name="layoutId">The layout identifier.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public static View AddViewFromLayout(this FrameLayout frameLayout, int layoutId, Context context)
        {
            var viewFromLayout = CreateViewFromLayout(layoutId, context);
            frameLayout.AddView(viewFromLayout);
            return viewFromLayout;
        }

        /// <summary>
        /// Creates the view from a layout.
        /// </summary>
        /// <param name="layoutId">The layout identifier.</param>
        /// <param name="context">The context.</param>
        /// <returns><see cref="Android.Views.View"/></returns>
        public static View CreateViewFromLayout(this int layoutId, Context context)
        {
            // -1 is treated as "no layout" and gives null; AddViewFromLayout would then pass that
            // null to AddView.
            if (layoutId == -1)
            {
                return null;
            }

            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflated with no parent, so layout parameters declared on the root of the layout are
            // not applied.
            var viewFromLayout = inflater.Inflate(layoutId, null);
            return viewFromLayout;
        }

        /// <summary>
        /// Inflates through an MvvmCross binding context, so bindings declared in the layout are
        /// bound to the model.
        /// </summary>
        public static View CreateViewFromLayoutWithContext(this int layoutId, Context context, object model)
        {
            var inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            var holder = new MxpLayoutInflaterHolder(inflater);
            var bindingContext = new MvxAndroidBindingContext(context, holder, model);
            return bindingContext.BindingInflate(layoutId, null);
        }
    }
}
