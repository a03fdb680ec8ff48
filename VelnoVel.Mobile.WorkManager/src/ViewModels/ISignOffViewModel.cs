/*
 * Contract for a sign-off wizard that serves as its own step on a read-only WorkOrder. Its sign
 * and clear commands take a nullable bool, and RequestSignatureAsync takes a clientSignature flag.
 */
using System.Threading.Tasks;
using MvvmCross.Commands;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.ViewModels
{
    public interface ISignOffViewModel : IMxpWizardViewModel, IMxpWizardStepViewModel
    {
        IMvxAsyncCommand<bool?> SignCommand { get; }
        WorkOrder WorkOrder { get; }
        bool ShowWaiverDocuments { get; }
        IMvxCommand<bool?> ClearSignatureCommand { get; }

        Task RequestSignatureAsync(bool clientSignature);
    }
}
