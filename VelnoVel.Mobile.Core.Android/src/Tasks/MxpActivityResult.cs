using Android.App;
using Android.Content;

namespace VelnoVel.Mobile.Core.Tasks
{
    /// <summary>
    /// What an activity started for a result handed back.
    /// </summary>
    public class MxpActivityResult
    {
        public MxpActivityResult(int requestCode, Result result, Intent intent)
        {
            RequestCode = requestCode;
            Result = result;
            Intent = intent;
        }

        public int RequestCode { get; }

        public Result Result { get; }

        public Intent Intent { get; }
    }
}
