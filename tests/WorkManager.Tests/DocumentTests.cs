/*
 * Drives the document screens and services end to end against the host's server. Most tests sync
 * when idle so the work order is on the phone, open view models through TestSteps with its id, and
 * run their commands. They then check the local store, what TestDevice recorded as opened files
 * and URLs, TestUi's alerts and toasts, and the server's files after another sync. TestDevice and
 * TestUi also answer the prompts with edited text, picked files and typed names. Templates made
 * mandatory for one test are saved by SaveSharedDocumentAsync and deleted in finally blocks, so
 * later tests in the shared collection don't meet them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Mivoza.Pdf;
using MvvmCross.Commands;
using Plugin.Media;
using Plugin.Messaging;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Plugins.Pdf;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Pdf;
using VelnoVel.Mobile.WorkManager.ViewModels;
using Xunit;

namespace WorkManagerTests
{
    [Collection(AppCollection.Name)]
    public class DocumentTests
    {
        private readonly WorkManagerHost _host;

        public DocumentTests(WorkManagerHost host)
        {
            _host = host;
            // Runs for every test, since xUnit builds a new instance of the class per test.
            TestDevice.Install();
        }

        [Fact]
        public async Task WorkOrderDocumentsAreDownloadedEditedRenamedCopiedLockedMailedAndDeleted()
        {
            // Brings the work order and its document list onto the phone before the screen opens.
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1011");
            var screen = await TestSteps.OpenAsync<DocumentsViewModel>(("WorkOrderId", workOrder.Id.Value));
            screen.UnsubscribeEvents(); // refreshed by hand below: list reloads on events would race the steps
            // Finds an item by its current name and throws unless exactly one matches, so after a
            // rename or copy only the new name works.
            DocumentItemViewModel Item(string name) => screen.Documents.Single(x => x.Document.Name == name);

            // Tapped: not on the phone yet, so downloaded (after a yes).
            await screen.EditDocumentCommand.ExecuteAsync(Item("site-notes.txt"));
            await screen.ViewDocumentCommand.ExecuteAsync(Item("inspection.pdf"));
            await screen.ViewDocumentCommand.ExecuteAsync(Item("WorkOrderForm.pdf")); // a document link
            // Polls the store until every document of the order has content, which the three taps
            // above bring down.
            await TestSteps.UntilAsync(async () => (await _host.DocumentsAsync(workOrder)).All(x => x.HasContent));
            // With events unsubscribed, the list takes up the downloaded state only when refreshed
            // here.
            await screen.RefreshDocumentsCommand.ExecuteAsync();

            // Edited in the phone's app: what was saved there comes back.
            TestDevice.Instance.EditText = "Coupling guard loose; bolts replaced and torqued.\n";
            await screen.EditDocumentCommand.ExecuteAsync(Item("site-notes.txt"));
            // The device was handed the content as downloaded. EditText is what the phone's app
            // saves, and that text is what the server holds after the final sync.
            Assert.Equal("Coupling guard loose; bolts replaced.\n", TestDevice.Instance.Opened.Single().Content);

            // Answers the rename prompt; the extension is kept, so the file becomes
            // site-notes-final.txt.
            TestUi.Instance.InputText = "site-notes-final";
            await screen.SelectDocumentCommand.ExecuteAsync(Item("site-notes.txt"));
            await screen.RenameDocumentCommand.ExecuteAsync();
            await screen.SelectDocumentCommand.ExecuteAsync(Item("site-notes-final.txt"));
            await screen.EmailDocumentCommand.ExecuteAsync();
            Assert.Contains(CrossMessaging.Outbox, x => x.Contains("WO1011") && x.Contains("site-notes-final.txt"));

            // Name for the copy of inspection.pdf, which becomes inspection-locked.pdf; the copy
            // is then locked and the original deleted.
            TestUi.Instance.InputText = "inspection-locked";
            await screen.SelectDocumentCommand.ExecuteAsync(Item("inspection.pdf"));
            await screen.CopyDocumentCommand.ExecuteAsync();
            await screen.SelectDocumentCommand.ExecuteAsync(Item("inspection-locked.pdf"));
            await screen.LockDocumentCommand.ExecuteAsync();
            await screen.SelectDocumentCommand.ExecuteAsync(Item("inspection.pdf"));
            await screen.DeleteDocumentCommand.ExecuteAsync();
            Assert.Empty(TestUi.Instance.Alerts);

            await _host.SyncWhenIdleAsync();
            // File name to server id for order 1011. Only the renamed notes and the locked copy
            // remain; the deleted original and the old name are gone.
            var files = _host.ServerFiles(1011).ToDictionary(x => (string)x["FileName"], x => (long)x["Id"]);
            Assert.Equal(new[] { "inspection-locked.pdf", "site-notes-final.txt" }, files.Keys.OrderBy(x => x));
            // Latin1 maps each byte to one char, so the binary PDF survives as text for the checks
            // below.
            var contents = _host.ServerState()["Files"].ToDictionary(x => (long)x["Id"], x => Encoding.Latin1.GetString((byte[])x["Content"]));
            Assert.Equal("Coupling guard loose; bolts replaced and torqued.\n", contents[files["site-notes-final.txt"]]);
            // A locked PDF carries the /Encrypt entry of PDF encryption.
            Assert.Contains("/Encrypt", contents[files["inspection-locked.pdf"]]);
        }

        [Fact]
        public async Task PhotoFileAndVoiceNoteAreAttachedToTheWorkOrderAndUploaded()
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1012");
            var details = await TestSteps.OpenAsync<DetailsViewModel>(("WorkOrderId", workOrder.Id.Value));

            // The file that the camera step hands back to TakePhotoCommand.
            CrossMedia.NextPhotoPath = TestSteps.Write("pump.jpg", "JPEG pump photo");
            await details.TakePhotoCommand.ExecuteAsync();
            Assert.Contains(TestUi.Instance.Toasts, x => x.StartsWith("WO1012_")); // saved before the command ends
            await details.AttachDocumentCommand.ExecuteAsync(); // backed out of the picker: a cancelled pick, nothing attached
            TestDevice.Instance.NextPickedFile = TestSteps.Write("readings.txt", "Bearing temperature 71 C\n");
            await details.AttachDocumentCommand.ExecuteAsync();

            await details.AttachVoiceRecordingCommand.ExecuteAsync();
            // Registered before the requested recorder screen is built, so that screen gets a
            // SoundRecord.
            Mxp.IoC.Register<ISoundRecord, SoundRecord>();
            var recorder = await TestSteps.OpenRequestedAsync<SoundRecordViewModel>("SoundRecordView");
            // Prepares the file and media that the start and stop commands use.
            await recorder.InitializeFileAndMedia();
            recorder.StartSoundRecordCommand.Execute(null);
            // Gives the recording some length before it stops.
            await Task.Delay(200);
            recorder.StopSoundRecordCommand.Execute(null);
            // Answers the name prompt on save; the recording is stored as bearing-noise.m4a.
            TestUi.Instance.InputText = "bearing-noise";
            await ((IMvxAsyncCommand)recorder.SaveSoundRecordingCommand).ExecuteAsync();

            // Photo, picked file and recording make three; the cancelled pick adds nothing.
            await TestSteps.UntilAsync(async () => (await _host.DocumentsAsync(workOrder)).Count == 3);
            Assert.Empty(TestUi.Instance.Alerts);
            await _host.SyncWhenIdleAsync();
            // Ordinal order puts the photo first: 'W' (0x57) sorts before the lowercase 'b' and
            // 'r' that start the other names.
            var names = _host.ServerFiles(1012).Select(x => (string)x["FileName"]).OrderBy(x => x, StringComparer.Ordinal).ToList();
            Assert.Equal(3, names.Count);
            Assert.Matches(@"^WO1012_\d{14}\.jpg$", names[0]);
            Assert.Equal(new[] { "bearing-noise.m4a", "readings.txt" }, names.Skip(1));
        }

        [Fact]
        public async Task TemplateIsFilledWithTheWorkOrderAndAttached_WebFormOpensSignedIn()
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1013");
            var details = await TestSteps.OpenAsync<DetailsViewModel>(("WorkOrderId", workOrder.Id.Value));

            // Opens the shared documents lookup, picked up below as a requested view.
            details.AttachTemplateCommand.Execute(null);
            var templates = await TestSteps.OpenRequestedAsync<SharedDocumentsLookupViewModel>("ViewSharedDocumentsLookup");
            await templates.LaunchDocumentCommand.ExecuteAsync(templates.Documents.Single(x => x.Code == "WOFORM"));
            Assert.Empty(TestUi.Instance.Alerts);
            // Filling the WOFORM template attaches a PDF named from the order code, the template
            // code and fourteen digits.
            var form = Assert.Single(await _host.DocumentsAsync(workOrder), x => x.Name.StartsWith("WO1013_WOFORM_"));
            Assert.Matches(@"^WO1013_WOFORM_\d{14}\.pdf$", form.Name);
            Assert.Single(TestDevice.Instance.Opened); // and opened

            // Content read from the local store and disposed once the fields are checked.
            using (var content = await _host.Store.Documents.FetchWorkOrderDocumentContentAsync(form.Id.Value, new Notification()))
            {
                var fields = new PdfFixedDocument(await content.OpenAsync(FileAccess.Read)).Form.Fields;
                Assert.Equal("WO1013", fields["WorkOrder_Code"].Value);
                Assert.Equal("P-101", fields["WorkOrder_AssetCode"].Value);
                Assert.Equal(workOrder.WorkRequired, fields["WorkOrder_WorkRequired"].Value);
            }

            // SAFETY is a web form: launching it opens a URL rather than filling and attaching a
            // file.
            await templates.LaunchDocumentCommand.ExecuteAsync(templates.Documents.Single(x => x.Code == "SAFETY"));
            // Read from the server's state, so the expected URL carries whatever token the user
            // currently holds.
            var token = (string)_host.ServerState()["Users"][0]["AutoLoginToken"];
            Assert.Equal($"https://forms.example/safety?ServerConnectionName=Main&UserName=tech&AutoLoginToken={token}&WorkOrderId=1013", TestDevice.Instance.Urls.Single());

            await _host.SyncWhenIdleAsync();
            Assert.Contains(_host.ServerFiles(1013), x => (string)x["FileName"] == form.Name);
        }

        [Fact]
        public async Task StartWaitsUntilTheMandatoryPermitIsAttachedThenGoesAhead()
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1014");
            // Mandatory on start, under server id 4019; removed in the finally block.
            var permit = await SaveSharedDocumentAsync(4019, "PERMIT", "permit.txt", null, ExpressFeedbackDocumentMandatoryOption.OnStart);
            try
            {
                await TestSteps.OpenAsync<DetailsViewModel>(("WorkOrderId", workOrder.Id.Value)); // opened: read
                // The missing permit blocks the start, so the status stays NotStarted.
                await Mxp.IoC.Resolve<IActionLauncher>().StartAsync(new StartActionContext(workOrder.Id.Value, null));
                Assert.Equal(MobileStatus.NotStarted, (await _host.WorkOrderAsync("WO1014")).MobileStatus);

                // The launcher requested this screen, which lists the unmet mandatory documents.
                var screen = await TestSteps.OpenRequestedAsync<MandatoryDocumentsViewModel>("ViewMandatoryDocuments");
                // Launching the permit attaches a copy to the order, which empties the list.
                await screen.LaunchDocumentCommand.ExecuteAsync(Assert.Single(screen.Documents, x => x.Code == "PERMIT"));
                Assert.Empty(screen.Documents);
                // Going back lets the held start go ahead; it is awaited by polling the status.
                screen.OnBackPressed();

                await TestSteps.UntilAsync(async () => (await _host.WorkOrderAsync("WO1014")).MobileStatus == MobileStatus.Started);
                var attached = Assert.Single(await _host.DocumentsAsync(workOrder));
                // The copy records which shared document it satisfies.
                Assert.Equal(permit.Id, attached.MandatorySharedDocumentId);
                await _host.SyncWhenIdleAsync();
                Assert.Contains(_host.ServerFiles(1014), x => (string)x["FileName"] == attached.Name);
                Assert.Contains(_host.ServerState()["Activity"], x => (long)x["WorkOrderId"] == 1014 && (string)x["Action"] == "Start");
            }
            finally
            {
                await _host.Store.Documents.DeleteSharedDocumentByServerIdAsync(_host.ConnectionId(), 4019);
            }
        }

        // Rules the template jobs rest on: how work order values land in form fields, when a mandatory template asks for (another) copy.

        [Fact]
        public async Task FormFieldsTakeTextDatesAndCheckBoxesFromTheirMappings()
        {
            var workOrder = new WorkOrder
            {
                Code = "WO9", AssetCode = "P-101", WorkRequired = "Replace seal", SignatureName = "J Smith", Approved = true,
                Signature = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==")
            };
            var mappings = new DefaultTemplateMappingRegistry();
            // System values such as the current date come from one mapping set and work order
            // values from the other; both feed the same render.
            var fields = mappings.System.Create(workOrder).Concat(mappings.WorkOrder.Create(workOrder)).ToList();
            var results = new Notification();
            // The template path is taken relative to the test output directory.
            using var template = File.OpenRead(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Server/template.pdf"));
            var filled = await Mxp.IoC.Resolve<IPdfTemplateRenderer>().RenderAsync(template, fields, PdfTemplateRenderOptions.Empty(), results);
            // Shows the notification's messages if rendering reported a problem.
            Assert.True(results.IsValid(), results.ToString());
            using var form = await filled.OpenAsync(FileAccess.Read);
            var pdf = new PdfFixedDocument(form).Form.Fields;
            Assert.Equal("WO9", pdf["WorkOrder_Code"].Value);
            Assert.Equal("J Smith", pdf["WorkOrder_ArtisanSignatureName"].Value);
            Assert.NotEqual("", pdf["WorkOrder_Approved"].Value); // checked: its export value
            // A field whose work order value was never set is left empty.
            Assert.Equal("", pdf["WorkOrder_ContractorWorkPerformed"].Value);
            var stamped = DateTime.ParseExact((string)pdf["System_CurrentDate"].Value, "dd MMM yyyy HH:mm", CultureInfo.InvariantCulture);
            // The stamp holds minutes only, so it lies at or just before now: a render at 10:15:40
            // reads 10:15, which is 40 seconds back and inside the range.
            Assert.InRange(DateTime.Now - stamped, TimeSpan.Zero, TimeSpan.FromMinutes(2));
        }

        [Fact]
        public async Task PauseTemplateIsAskedForOncePerPauseAndFillableWebFormsAreNeverMandatory()
        {
            await _host.SyncWhenIdleAsync();
            var workOrder = await _host.WorkOrderAsync("WO1015");
            // A file template and a web form, both mandatory on pause.
            var log = await SaveSharedDocumentAsync(4017, "PAUSELOG", "pause-log.txt", null, ExpressFeedbackDocumentMandatoryOption.OnPause);
            await SaveSharedDocumentAsync(4018, "PAUSEWEB", null, "https://forms.example/pause?{AutoLoginToken}&{WorkOrderId}", ExpressFeedbackDocumentMandatoryOption.OnPause);
            try
            {
                // Read and start go through the store with no screens, and each result must be
                // valid.
                WorkManagerHost.AssertValid(await _host.Store.WorkOrders.ReadAsync(workOrder.Id.Value, null));
                WorkManagerHost.AssertValid(await _host.Store.WorkOrders.StartAsync(workOrder.Id.Value, null, null, null, null));
                var required = await PauseDocumentsAsync(workOrder);
                // Only the file template is asked for; the web form with the same option is left
                // out.
                Assert.Equal("PAUSELOG", Assert.Single(required.Documents).Code);

                await required.LaunchDocumentCommand.ExecuteAsync(required.Documents.Single());
                // Once its copy is attached, the same pause asks for nothing more.
                Assert.Empty((await PauseDocumentsAsync(workOrder)).Documents);

                WorkManagerHost.AssertValid(await _host.Store.WorkOrders.PauseAsync(workOrder.Id.Value, null, null, "Break"));
                WorkManagerHost.AssertValid(await _host.Store.WorkOrders.ResumeAsync(workOrder.Id.Value, null));
                // After a pause and resume, the next pause asks for the same template again.
                Assert.Equal(log.Id, Assert.Single((await PauseDocumentsAsync(workOrder)).Documents).Id);
            }
            finally
            {
                await _host.Store.Documents.DeleteSharedDocumentByServerIdAsync(_host.ConnectionId(), 4017);
                await _host.Store.Documents.DeleteSharedDocumentByServerIdAsync(_host.ConnectionId(), 4018);
            }
        }

        /// <summary>
        /// Builds a new screen on each call, so each call lists what a pause needs at that moment.
        /// </summary>
        private Task<MandatoryDocumentsViewModel> PauseDocumentsAsync(WorkOrder workOrder) =>
            TestSteps.OpenAsync<MandatoryDocumentsViewModel>(("ActionContext", new ActionContext(workOrder.Id.Value, null)), ("ChangeType", ChangeType.Pause));

        /// <summary>A template as the sync stores it (from the server's WorkManagerDocument), mandatory at one step; removed again by the test.</summary>
        private async Task<SharedDocument> SaveSharedDocumentAsync(long serverId, string code, string name, string url, ExpressFeedbackDocumentMandatoryOption mandatory)
        {
            // ServerStandardDocumentId is the server id plus 100, so 4019 gives 4119.
            var document = new SharedDocument
            {
                UserProfileConnectionId = _host.ConnectionId(), ServerId = serverId, ServerStandardDocumentId = serverId + 100, Code = code, Description = code,
                Name = name, Url = url, Mandatory = mandatory, TemplateOption = TemplateOption.Supporting, Version = 1
            };
            // Saving gives the document its local Id, used for the content below and returned for
            // the tests' checks.
            WorkManagerHost.AssertValid(await _host.Store.Documents.SaveSharedDocumentAsync(_host.ConnectionId(), document));
            // Only file templates get content; a web form has a URL and a null name.
            if (name != null)
            {
                WorkManagerHost.AssertValid(await _host.Store.Documents.SaveSharedDocumentContentAsync(_host.ConnectionId(), document.Id.Value, new MemoryStream(Encoding.UTF8.GetBytes("Fill in and sign.\n"))));
            }
            return document;
        }
    }
}
