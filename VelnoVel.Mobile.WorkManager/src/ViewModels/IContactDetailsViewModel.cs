/*
 * Declares a work order's contact view: an async command to navigate to the site, and phone and
 * email commands that each take a string argument.
 */
using MvvmCross.Commands;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface IContactDetailsViewModel
    {
        WorkOrder WorkOrder { get; }
        IMvxAsyncCommand NavigateToSiteCommand { get; }
        IMvxCommand<string> PhoneSiteContactCommand { get; }
        IMvxCommand<string> EmailSiteContactCommand { get; }
    }
}
