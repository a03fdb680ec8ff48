/*
 * Picks the Android drawable resource id that shows a work order's state, from its error count and
 * mobile status. The base converter calls this override, and the if-chain picks one drawable, so
 * only the first matching branch sets the result.
 */
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Resources;

namespace VelnoVel.Mobile.WorkManager.Converters
{
    public class MobileStatusToIconConverter : MobileStatusToIconConverterBase
    {
        /// <summary>
        /// Errors take precedence over status. An unlisted status yields 0, meaning no image.
        /// </summary>
        protected override object GetMobileStatusIcon(int errorCount, MobileStatus status)
        {
            var imageResId = 0;

            // For example, errorCount 2 with status Completed gives ic_error, not ic_check.
            if (errorCount > 0)
            {
                imageResId = Resource.Drawable.ic_error;
            }
            else if (status == MobileStatus.NotRead)
            {
                imageResId = Resource.Drawable.ic_new;
            }
            else if (status == MobileStatus.NotStarted)
            {
                imageResId = Resource.Drawable.ic_checked_out;
            }
            else if (status == MobileStatus.Started)
            {
                imageResId = Resource.Drawable.ic_work_started;
            }
            else if (status == MobileStatus.Completed)
            {
                imageResId = Resource.Drawable.ic_check;
            }

            // The int id is boxed to object to match the override's return type.
            return imageResId;
        }
    }
}
