/*
 * Declares a view model exposing one AssetComponent and a flag that is true while an online call
 * is in progress, so a view can bind to both.
 */
using VelnoVel.Core;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Hints;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Repositories;
using VelnoVel.Mobile.WorkManager.Services;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IAssetComponentInfoViewModel : IMxpViewModel
    {
        AssetComponent AssetComponent { get; }
        bool OnlineCallInProgress { get; }
    }
}
