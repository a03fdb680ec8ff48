/*
 * Starts an intent for a result as an awaitable MxpActivityResult task, and receives the request
 * code, result code and Intent that come back.
 */
using System.Threading.Tasks;
using Android.Content;
using VelnoVel.Mobile.Core.Tasks;

using VelnoVel.Mobile.Core.Views;

namespace VelnoVel.Mobile.Core.Views
{
  public interface IMxpActivityResultHandler
  {
    Task<MxpActivityResult> StartActivityForResultAsync(
      IMxpView view,
      Intent intent,
      int requestCode);
    bool HandleActivityResult(
      int requestCode,
      int resultCode,
      Intent data);
  }
}
