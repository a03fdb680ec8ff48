/*
 * Contract for a view model built around one WorkOrder, which it exposes read-only. It extends
 * three shared contracts and adds commands for attaching photos, documents, voice recordings and
 * templates, for opening asset, contact and location views, and for undoing offline changes.
 */
using System;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Plugins;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IDetailsViewModel : IMxpViewModel, IAssetLookupResultViewModel, IMxpViewModelErrorBar
    {
        IMvxAsyncCommand TakePhotoCommand { get; }
        IMvxAsyncCommand AttachVoiceRecordingCommand { get; }
        ILocationHelper LocationHelper { get; }
        IMvxAsyncCommand AttachPhotoCommand { get; }
        IMvxAsyncCommand AttachDocumentCommand { get; }
        /// <summary>
        /// AttachTemplateCommand is the only attach command here that is a plain IMvxCommand rather
        /// than an async one.
        /// </summary>
        IMvxCommand AttachTemplateCommand { get; }
        IMvxAsyncCommand ProcessUndoOfflineChangesCommand { get; set; }
        /// <summary>
        /// The type is nullable, so the start tab can be unset. It is also settable, unlike most
        /// members here.
        /// </summary>
        Nullable<int> StartTab { get; set; }
        IMvxCommand ViewAssetDetailsCommand { get; }
        IMvxCommand ViewContactDetailsCommand { get; }
        IMvxCommand ViewContact1DetailsCommand { get; }
        IMvxCommand ViewContact2DetailsCommand { get; }
        IMvxAsyncCommand ViewWorkOrderGeoLocationCommand { get; }
        IMvxAsyncCommand ViewWorkOrderAssetGeoLocationCommand { get; }
        IMvxAsyncCommand EmailContactCommand { get; set; }
        IMvxAsyncCommand PhoneContactCommand { get; set; }
        IMvxAsyncCommand ShowMapCommand { get; set; }
        IMvxCommand ViewSparesCommand { get; set; }
        WorkOrder WorkOrder { get; }
    }
}
