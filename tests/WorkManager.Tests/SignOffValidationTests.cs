/*
 * Checks that the sign-off screen's validator asks for signatures according to the stored sign-off
 * signature option. StartSignOffAsync builds a SignOffViewModel for WO1001, and MissingSignatures
 * runs validation and reports which of the four signature keys still have errors. The test expects
 * all four missing at first and none once they are filled. It then saves the Artisan option and
 * expects only the artisan's two keys. A finally block saves ArtisanAndClient again, so later
 * tests that share the host see the option as it was synced.
 */
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Xunit;

namespace WorkManagerTests
{
    [Collection(AppCollection.Name)]
    public class SignOffValidationTests
    {
        /// <summary>
        /// These are the validator keys the test checks. MissingSignatures filters in this order,
        /// so the expected arrays below are written in this order whatever order the validator
        /// uses.
        /// </summary>
        private static readonly string[] Signatures = { "Signature", "SignatureName", "ClientSignature", "ClientSignatureName" };
        private readonly WorkManagerHost _host;

        public SignOffValidationTests(WorkManagerHost host) => _host = host;

        private async Task<SignOffViewModel> StartSignOffAsync()
        {
            var workOrder = (await _host.Store.WorkOrders.FetchWorkOrdersAsync(_host.Connection.Id.Value)).Single(x => x.Code == "WO1001");
            // The view model is built directly on the host's store rather than resolved from the
            // container.
            var viewModel = new SignOffViewModel(_host.Store, null, null);
            // Initialise receives the parameters before StartAsync runs, the same order
            // TestSteps.OpenAsync uses for screens.
            viewModel.Initialise(MxpBundle.WithParameter("WorkOrderId", workOrder.Id.Value));
            await viewModel.StartAsync();
            return viewModel;
        }

        private static string[] MissingSignatures(SignOffViewModel viewModel)
        {
            // Validate must run first so that Errors reflects the current field values and not
            // those of an earlier call.
            viewModel.Validator.Validate();
            // The result keeps the order of Signatures. For example, with only the client fields
            // filled the result is {"Signature", "SignatureName"}.
            return Signatures.Where(viewModel.Validator.Errors.ContainsKey).ToArray();
        }

        [Fact]
        public async Task SignOffAsksForTheSignaturesAndNamesTheServerOptionNames()
        {
            await _host.SyncAsync();

            // The server asks for both signatures (option 3).
            var viewModel = await StartSignOffAsync();
            Assert.Equal(Signatures, MissingSignatures(viewModel));
            // The client signature error must also carry the localised required-signature message,
            // not only be present.
            Assert.Contains(AppResources.MessageClientSignatureRequired, viewModel.Validator["ClientSignature"]);

            viewModel.WorkOrder.Signature = new byte[] { 1 };
            viewModel.WorkOrder.SignatureName = "John Smith";
            viewModel.WorkOrder.ClientSignature = new byte[] { 2 };
            viewModel.WorkOrder.ClientSignatureName = "Site Manager";
            // With one byte in each signature and a name in each name field, none of the four keys
            // remain in Errors.
            Assert.Empty(MissingSignatures(viewModel));

            // Artisan only: the client need not sign.
            var connectionId = _host.Connection.Id.Value;
            var options = await _host.Store.Settings.FetchSystemOptionsAsync(connectionId, new Notification());
            options.WorkSignOffSignatureOption = WorkSignOffSignatureOption.Artisan;
            // A fresh view model is started below, so it picks up the option saved here.
            WorkManagerHost.AssertValid(await _host.Store.Settings.SaveSystemOptionsAsync(connectionId, options));
            try
            {
                Assert.Equal(new[] { "Signature", "SignatureName" }, MissingSignatures(await StartSignOffAsync()));
            }
            finally
            {
                // This runs even if the assertion fails, so the shared host's options are put back
                // for the rest of the collection.
                options.WorkSignOffSignatureOption = WorkSignOffSignatureOption.ArtisanAndClient;
                await _host.Store.Settings.SaveSystemOptionsAsync(connectionId, options);
            }
        }
    }
}
