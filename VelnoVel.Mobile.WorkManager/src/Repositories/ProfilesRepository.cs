/*
 * Loads and saves a connection's WorkManagerProfile as an indented JSON file through
 * IFileRepository. Loading falls back to a fresh profile from the designer factory when no file
 * exists yet. FetchProfileAsync runs the private Fetch on the thread pool and turns exceptions
 * into Notification items, and FetchProfile blocks on that task for synchronous callers.
 */
using Newtonsoft.Json;
using VelnoVel.Core;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.WorkManager.Factories;
using VelnoVel.Mobile.WorkManager.Models;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace VelnoVel.Mobile.WorkManager.Repositories
{
    public class ProfilesRepository : IProfilesRepository
    {
        /// <summary>
        /// Existence check, open and save all pass this same id with FileLocation.Profiles, so they
        /// address the same profile file for a given connection.
        /// </summary>
        private const long WorkManagerProfileFileTypeId = 1L;

        private readonly IFileRepository _fileRepository;
        private readonly IDesignerFactory<WorkManagerProfile> _designerFactory;

        public ProfilesRepository(IFileRepository fileRepository, IDesignerFactory<WorkManagerProfile> designerFactory)
        {
            _fileRepository = fileRepository;
            _designerFactory = designerFactory;
        }

        private async Task<WorkManagerProfile> Fetch(int userProfileConnectionId, Notification results)
        {
            WorkManagerProfile profile = null;
            var serializer = new JsonSerializer();

            // A missing file is not an error: the factory's default profile is returned. If the
            // file exists but opening it records a failure in results, deserialization is skipped
            // and null is returned.
            if (await _fileRepository.ExistsAsync(userProfileConnectionId, FileLocation.Profiles, WorkManagerProfileFileTypeId))
            {
                using (DocumentContent content = await _fileRepository.OpenFileAsync(userProfileConnectionId, FileLocation.Profiles, WorkManagerProfileFileTypeId, results))
                {
                    if (results.IsValid())
                    {
                        // Disposing the StreamReader below also disposes this stream, as
                        // StreamReader does by default.
                        var stream = await content.OpenAsync(FileAccess.Read);
                        using (StreamReader sr = new StreamReader(stream))
                        using (JsonReader reader = new JsonTextReader(sr))
                        {
                            profile = serializer.Deserialize<WorkManagerProfile>(reader);
                        }
                    }
                }
            }
            else
            {
                profile = _designerFactory.Create();
            }

            return profile;
        }

        public async Task<Notification> SaveProfileAsync(int userProfileConnectionId, WorkManagerProfile profile)
        {
            var serializedContents = JsonConvert.SerializeObject(profile, Formatting.Indented);
            var serializedProfile = Encoding.UTF8.GetBytes(serializedContents);

            Mxp.Logger.Debug("Profile Repository:  Saving Profile for User Profile Connection Id: {0}", userProfileConnectionId);
            
            using (var stream = new MemoryStream(serializedProfile))
            {
                SaveFileResult result = await _fileRepository.SaveFileAsync(userProfileConnectionId, FileLocation.Profiles, WorkManagerProfileFileTypeId, stream);
                // A null result, or a result with no Notification, is reported as success.
                return result?.Notification ?? Notification.Success();
            }
        }

        public async Task<WorkManagerProfile> FetchProfileAsync(int userProfileConnectionId, Notification results)
        {
            var logMessage = $"Fetch work manager profile for userConnectionId = {userProfileConnectionId}";
            // Task.Run moves the file I/O and JSON parsing off the caller's thread, and
            // ConfigureAwait(false) keeps the continuation from needing the captured context.
            return await Task.Run(async () => {
                WorkManagerProfile profile = null;
                if (!string.IsNullOrEmpty(logMessage))
                {
                    Mxp.Logger.Debug(logMessage);
                }

                try
                {
                    profile = await Fetch(userProfileConnectionId, results);
                }
                catch (Exception e)
                {
                    // The exception message is appended to results and the method returns null, so
                    // callers must check results before using the profile.
                    results.Add(new NotificationItem(e.Message));
                    Mxp.Logger.Error(e, $"{logMessage} - FAILED");
                }

                return profile;
            }).ConfigureAwait(false);
        }

        public WorkManagerProfile FetchProfile(int userProfileConnectionId, Notification results)
        {
            var task = FetchProfileAsync(userProfileConnectionId, results);
            // Exceptions from Fetch are caught inside FetchProfileAsync, so they show up in
            // results with a null return rather than as an AggregateException from Wait.
            task.Wait();
            return task.Result;
        }
    }
}
