using Android.App;
using Android.Graphics;
using MvvmCross.Converters;
using VelnoVel.Mobile.Core.Graphics;
using System;
using System.Globalization;

namespace VelnoVel.Mobile.Core.Converters
{
    /// <summary>
    /// Converter to transform a byte array to <see cref="Android.Graphics.Bitmap"/> for UI binding purposes.
    /// </summary>
    /// <seealso cref="MvvmCross.Converters.MvxValueConverter{byte[], Android.Graphics.Bitmap}"/>
    public class ByteArrayToBitmapConverter
        : MvxValueConverter<byte[], Bitmap>
    {
        /// <summary>
        /// Converts the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter. If value is null, the parameter is used as a drawable resource name.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        protected override Bitmap Convert(byte[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value with no parameter gives no image; a parameter that is not a non-empty
            // string has the same effect, through the else branch.
            if (value == null && parameter == null)
            {
                return null;
            }

            // Resource string of an image retrieved from IMXP, etc.
            if (value == null && !string.IsNullOrEmpty(parameter as string))
            {
                // Check for drawable.
                var activity = Mxp.IoC.Resolve<IMxpActivityMonitor>();
                // When no activity is tracked, control falls through to value.ToBitmap() with a
                // null value.
                if (activity.Activity != null)
                {
                    var id = Application.Context.Resources.GetIdentifier(
                        parameter as string,
                        "drawable",
                        activity.Activity.PackageName);
                    // GetIdentifier returns 0 for an unknown name, so a misspelled drawable name
                    // throws instead of showing nothing.
                    if (id == 0)
                    {
                        throw new InvalidOperationException(
                            $"drawable resource could not be found: {parameter as string}");
                    }

                    // The as cast assumes a bitmap drawable; a vector or other drawable type gives
                    // null here, and the Bitmap access then throws.
                    return (AndroidX.Core.Content.ContextCompat.GetDrawable(activity.Activity, id) as Android.Graphics.Drawables.BitmapDrawable).Bitmap;
                }
            }
            else if (value == null)
            {
                return null;
            }

            return value.ToBitmap();
        }
    }
}
