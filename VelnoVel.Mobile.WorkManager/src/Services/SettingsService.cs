/*
 * Fetches file store settings by following hypermedia links. The settings link is resolved from
 * the server URL and connection name, and that entity is read. Its FileStoreSupportedFileTypes
 * link is then followed to get the allowed file types, and both results are merged into one
 * FileStoreSettings. Failures are not thrown: they are appended to the caller's Notification and
 * null is returned, so callers must check both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Core.Net.Http;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Core.Net.Http.Hypermedia;
using VelnoVel.CoreXp.Http.Shared.Formatting;
using VelnoVel.Mobile.Plugins.Auth;
using VelnoVel.Mobile.Plugins.Network;
using VelnoVel.Mobile.Plugins.Network.Http;
using VelnoVel.Mobile.WorkManager.WebApi;
using RestSharp.Portable;
using Http = VelnoVel.Mobile.Plugins.Network.Http.RestClientExtensions;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.WorkManager.Models;

namespace VelnoVel.Mobile.WorkManager.Services
{
    /// <summary>
    /// The settings entity's data is extracted into this shape; only the two size limits are read
    /// from it.
    /// </summary>
    public class FileStoreSettingsGetOutput : IHttpEntity
    {
        public long MaximumFileSizeKb { get; set; }
        public long TotalSizeLimitMb { get; set; }
    }

    public class SettingsService : ISettingsService
    {
        readonly IAppHypermedia _hypermedia;
        readonly IWebApiFactory _webApi;

        public SettingsService(IWebApiFactory webApi, IAppHypermedia hypermedia)
        {
            // Both dependencies are required, so null arguments are rejected here rather than
            // failing later inside a fetch.
            Check.ArgumentNotNull(webApi, nameof(webApi));
            Check.ArgumentNotNull(hypermedia, nameof(hypermedia));

            _webApi = webApi;
            _hypermedia = hypermedia;
        }

        /// <summary>
        /// Returns null whenever either request is invalid or anything throws; the reasons go into
        /// results, which the caller supplies and must inspect.
        /// </summary>
        public async Task<FileStoreSettings> FetchFileStoreSettingsAsync(Notification results, IOperationContext<WorkManagerContext> context)
        {
            FileStoreSettings settings = null;
            try
            {
                // The auth client is disposed when this block ends, including when an exception
                // escapes to the catch below.
                using (var restClient = _webApi.CreateAuthRestClient(context.AsAuthOperation()))
                {
                    // The server URL and connection name are read from context.Data, so the
                    // context must carry them; a null there ends in the catch below.
                    var fileStoreSettingsRequest = RequestBuilder.CreateFor(await _hypermedia.FetchSettingsFileStoreLink(context.Data.ServerUrl, context.Data.ServerConnectionName)).Build();
                    var fileStoreSettingsContainer = await restClient.GetEntity(fileStoreSettingsRequest);
                    if(fileStoreSettingsContainer.IsValid())
                    {
                        // The file-types URL is not built locally but taken from the settings
                        // entity's FileStoreSupportedFileTypes link, so this second request
                        // depends on the first succeeding.
                        var fileStoreSettingsFileTypesRequest = RequestBuilder.CreateFor(fileStoreSettingsContainer.Data.Links.Rel("FileStoreSupportedFileTypes")).Build();
                        var fileTypesContainerResult = await restClient.GetEntityCollectionContainer(fileStoreSettingsFileTypesRequest);
                        if (fileTypesContainerResult.IsValid())
                        {
                            // Extraction happens only after both requests are valid, so a partly
                            // filled settings object is never returned.
                            var fileStoreSettings = fileStoreSettingsContainer.Data.Extract<FileStoreSettingsGetOutput>();
                            settings = new FileStoreSettings
                            {
                                TotalSizeLimitMb = fileStoreSettings.TotalSizeLimitMb,
                                MaximumFileSizeKb = fileStoreSettings.MaximumFileSizeKb,
                            };
                            var fileTypesContainer = fileTypesContainerResult.Data.Extract<FileStoreSettingsFileTypeGetOutput>();
                            // Each file type item is copied into a FileType with its group name,
                            // extension and MIME type.
                            settings.FileTypes = new ObservableCollection<FileType>(fileTypesContainer.Select(x => new FileType { GroupName = x.GroupName, Extension = x.Extension, MimeType = x.MimeType }));
                        }
                        else
                        {
                            // Only the failing request's notifications are added.
                            results.AddRange(fileTypesContainerResult.Notification);
                        }
                    }
                    else
                    {
                        results.AddRange(fileStoreSettingsContainer.Notification);
                    }
                }
            }
            catch (Exception ex)
            {
                // The caller gets only the exception message, while the full exception is logged;
                // settings stays null.
                results.Add(new NotificationItem(ex.Message));
                Logger.Error(ex, "SettingsService: FetchFileStoreSettingsAsync failed");
            }
            return settings;
        }

    }
}
