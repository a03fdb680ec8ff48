/*
 * Provides device doubles and shared helpers for the screen-level tests. One shared TestDevice is
 * registered in the container as the file picker, supported-app validator, file viewer and web
 * browser. Install clears its recorded state and the shared TestUi, so it must run before a test
 * for earlier picks, edits and URLs not to leak into it. Picking returns NextPickedFile, or a
 * cancelled result when that is null. Opening records the path with its content and, on an edit
 * open with EditText set, overwrites the file and reports it as modified. TestSteps opens view
 * models the way screens do, follows the app's navigation requests, polls for background work and
 * reads back local and server state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Device;
using VelnoVel.Mobile.Core.Navigation;
using VelnoVel.Mobile.Core.ViewModels;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager;
using VelnoVel.Mobile.WorkManager.Models;
using VelnoVel.Mobile.WorkManager.Validators;
using Xunit;

namespace WorkManagerTests
{
    /// <summary>
    /// The phone's apps: the document provider picks NextPickedFile; a viewer records each file opened with its
    /// content (an editor saves EditText into it); the browser records each page.
    /// </summary>
    public class TestDevice : IFilePickerTask, ISupportedApplicationsValidator, ISupportedApplicationFileViewer, IWebBrowserTask
    {
        /// <summary>
        /// Because this instance is registered as a singleton, every device call reaches it, so
        /// tests read Opened and Urls from here.
        /// </summary>
        public static TestDevice Instance { get; } = new TestDevice();
        /// <summary>
        /// Content is read before any edit is written, so it shows what the viewer was given.
        /// </summary>
        public List<(string Path, string Content)> Opened { get; } = new List<(string, string)>();
        public List<string> Urls { get; } = new List<string>();
        public string NextPickedFile { get; set; }
        public string EditText { get; set; }

        public static void Install()
        {
            TestUi.Instance.Clear();
            Instance.Opened.Clear();
            Instance.Urls.Clear();
            // Both values are reset so that a pick or edit set up by one test cannot apply to the
            // next.
            Instance.NextPickedFile = Instance.EditText = null;
            Mxp.IoC.RegisterSingletonInstance<IFilePickerTask>(Instance);
            Mxp.IoC.RegisterSingletonInstance<ISupportedApplicationsValidator>(Instance);
            Mxp.IoC.RegisterSingletonInstance<ISupportedApplicationFileViewer>(Instance);
            Mxp.IoC.RegisterSingletonInstance<IWebBrowserTask>(Instance);
        }

        public Task<IFilePickerResult> PickFileFromDeviceAsync(string path) => Task.FromResult<IFilePickerResult>(new DeviceFile(path, false));
        /// <summary>
        /// mimeType is ignored. The provider returns whatever NextPickedFile holds, and a null
        /// there becomes a cancelled pick.
        /// </summary>
        public Task<IFilePickerResult> PickFileFromProviderAsync(string mimeType = null) => PickFileFromDeviceAsync(NextPickedFile);
        /// <summary>
        /// Every file is reported as supported, with an empty list of applications.
        /// </summary>
        public SupportedApplicationsValidatorResults Validate(IFilePickerResult file, bool viewOnly) => new SupportedApplicationsValidatorResults(true, new List<SupportedApplication>());
        public Task<IFileViewerResult> OpenFileAsync(IFilePickerResult file, bool viewOnly = true) => Open(file, viewOnly);
        /// <summary>
        /// Opening with a chosen application is treated as an edit open, never view-only.
        /// </summary>
        public Task<IFileViewerResult> OpenFileAsync(IFilePickerResult file, SupportedApplication openWithApplication) => Open(file, false);

        private Task<IFileViewerResult> Open(IFilePickerResult file, bool viewOnly)
        {
            // The file is read before any edit is made, and reading throws if the path does not
            // exist.
            Opened.Add((file.Path, File.ReadAllText(file.Path)));
            // For example, a view-only open with EditText "x" leaves the file untouched and
            // Modified false. An edit open with EditText null also reports the file unmodified.
            var edit = !viewOnly && EditText != null;
            if (edit)
            {
                File.WriteAllText(file.Path, EditText);
            }
            return Task.FromResult<IFileViewerResult>(new DeviceFile(file.Path, edit));
        }

        public Task<Notification> LaunchUrlAsync(string url)
        {
            Urls.Add(url);
            return Task.FromResult(new Notification());
        }

        private class DeviceFile : DeviceTaskExecutionResult, IFilePickerResult, IFileViewerResult
        {
            public DeviceFile(string path, bool modified)
            {
                // A null path stands for the user backing out. The result is cancelled with
                // "Back", and Path and Size keep their defaults.
                if (path == null)
                {
                    CancelTask("Back");
                    return;
                }
                (Path, Modified, Size) = (path, modified, new FileInfo(path).Length);
            }

            public string DisplayName => System.IO.Path.GetFileName(Path);
            public string Extension => System.IO.Path.GetExtension(Path);
            /// <summary>
            /// Only the .pdf extension gets the PDF type; every other extension is reported as
            /// plain text.
            /// </summary>
            public string MimeType => Extension == ".pdf" ? "application/pdf" : "text/plain";
            public bool Modified { get; }
            public string Path { get; }
            public long Size { get; }
            public Stream GetFileContentStream() => File.OpenRead(Path);
        }
    }

    public static class TestSteps
    {
        public static int ConnectionId(this WorkManagerHost host) => host.Connection.Id.Value;

        /// <summary>
        /// The pairs are written into a new bundle in the order given.
        /// </summary>
        public static Task<T> OpenAsync<T>(params (string Key, object Value)[] parameters) where T : MxpViewModel
        {
            var bundle = new MxpBundle();
            foreach (var (key, value) in parameters)
            {
                bundle.Write(key, value);
            }
            return OpenAsync<T>(bundle);
        }

        /// <summary>The screen the app last asked the navigation service for, started with the request's parameters.</summary>
        public static Task<T> OpenRequestedAsync<T>(string key) where T : MxpViewModel
        {
            // This takes the most recent navigation request; the key check fails the test if the
            // app last navigated somewhere else.
            var request = TestUi.Instance.Requests.Last();
            Assert.Equal(key, request.Key);
            // A request without a context starts the view model with an empty bundle.
            return OpenAsync<T>(request.Context?.Parameters ?? new MxpBundle());
        }

        /// <summary>A view model as a screen starts it: resolved, given its parameters, subscribed, started.</summary>
        public static async Task<T> OpenAsync<T>(IMxpBundle bundle) where T : MxpViewModel
        {
            // The steps run in this order: resolve, pass the parameters, subscribe to events, then
            // await the start. The returned view model has therefore finished loading.
            var viewModel = Mxp.IoC.Resolve<T>();
            viewModel.Initialise(bundle);
            viewModel.SubscribeEvents();
            await viewModel.StartAsync();
            return viewModel;
        }

        public static async Task<WorkOrder> WorkOrderAsync(this WorkManagerHost host, string code) =>
            (await host.Store.WorkOrders.FetchWorkOrdersAsync(host.ConnectionId())).Single(x => x.Code == code);

        public static async Task<List<WorkOrderDocument>> DocumentsAsync(this WorkManagerHost host, WorkOrder workOrder) =>
            await host.Store.Documents.FetchWorkOrderDocumentsAsync(workOrder.Id.Value, new Notification(), false);

        /// <summary>Waits for work the app started without awaiting it.</summary>
        public static async Task UntilAsync(Func<Task<bool>> condition)
        {
            // The condition is polled up to 200 times at 50 ms, about ten seconds in all. It is
            // then checked once more, so a condition that turns true at the last moment still
            // passes.
            for (var i = 0; i < 200 && !await condition(); i++)
            {
                await Task.Delay(50);
            }
            Assert.True(await condition(), "timed out");
        }

        /// <summary>A sync pass once any pass a screen started has ended.</summary>
        public static async Task SyncWhenIdleAsync(this WorkManagerHost host)
        {
            // Waits for any sync a screen started to end before running another pass, so the two
            // never overlap.
            await UntilAsync(() => Task.FromResult(!Mxp.App.SyncMonitor().IsSyncing));
            await host.SyncAsync();
        }

        public static string Write(string name, string content)
        {
            // Files are written to the host's folder, and a file with the same name is
            // overwritten.
            var path = Path.Combine(WorkManagerHost.Folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Returns the server's file entities whose RecordId matches the given work order id.
        /// </summary>
        public static IEnumerable<Newtonsoft.Json.Linq.JToken> ServerFiles(this WorkManagerHost host, long workOrderId) =>
            host.ServerState()["Entities"]["WorkOrderFile"].Where(x => (long)x["RecordId"] == workOrderId);
    }
}
