/*
 * Declares an awaitable way to start an Android activity with an intent and request code.
 */
using System.Threading.Tasks;
using Android.Content;

namespace VelnoVel.Mobile.Core.Tasks
{
    public interface IMxpStartActivityForResult
    {
        Task<MxpActivityResult> StartActivityForResultAsync(Intent intent, int requestCode);
    }
}
