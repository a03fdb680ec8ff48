/*
 * Seeds an empty database with one sample user profile and two connections that point at a
 * development server. The server address comes from an embedded resource when one exists, and from
 * a built-in default otherwise.
 */
namespace VelnoVel.Mobile.WorkManager.Database
{
    using VelnoVel.Mobile.Plugins.Storage;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;

    public static class DesignTimeDataCreation
    {
        public static void InsertDesignTimeData(IDbConnection cnn)
        {
            // Any existing profile row skips seeding, so calling this repeatedly inserts the
            // sample data only once.
            if (cnn.AnyRecords("UserProfiles"))
            {
                return;
            }

            InsertUserProfileData(cnn);
        }

        private static string ResolveServerAddress()
        {
            var serverAddress = "169.254.80.80";

            var assembly = typeof(DesignTimeDataCreation).GetTypeInfo().Assembly;
            using (var resourceStream = assembly.GetManifestResourceStream("VelnoVel.Mobile.WorkManager.Database.Emulator.ServerAdress.dat"))
            using (var ms = new MemoryStream())
            {
                // A missing or empty resource keeps the default address.
                if (resourceStream != null && resourceStream.Length > 0)
                {
                    resourceStream.CopyTo(ms);
                    ms.Flush();

                    serverAddress = Encoding.UTF8.GetString(ms.ToArray(), 0, (int)ms.Length);
                }
            }

            // Remove control characters
            if (serverAddress != null)
            {
                // \p{C} matches Unicode control, format and other invisible characters, so a
                // trailing line break in the resource file does not end up inside the URLs.
                serverAddress = Regex.Replace(serverAddress, @"\p{C}+", string.Empty);
            }

            return serverAddress;
        }

        private static void InsertUserProfileData(IDbConnection cnn)
        {
            cnn.Execute(@"INSERT INTO UserProfiles (Id, Name, FirstName, LastName) VALUES (1, 'JD', 'John', 'Doe');");

            var userProfileRelease = new List<ReleaseDetail>
            {
                new ReleaseDetail("OK518SP2", "5.18.2.0"),
                new ReleaseDetail("OK518SP3", "5.18.3.0")
            };

            InsertUserProfileConnections(cnn, 1, userProfileRelease);
        }

        private static void InsertUserProfileConnections(IDbConnection cnn, int userProfileConnectionId, List<ReleaseDetail> releases)
        {
            var serverAddress = ResolveServerAddress();

            var index = 0;

            foreach (var release in releases)
            {
                index++;
                var insert = @"INSERT INTO UserProfileConnections (ServerConnectionName, Id, Name, ServerVersion, ServerUrl, ConnectionUrl, UserProfileId, UserName) 
                                VALUES (?, ?, ?, ?, ?, ?, 1, 'TEST');";
                cnn.Execute(
                    insert,
                    $"{release.Name}_Test",
                    index,
                    $"DEV {release.Name} ({serverAddress})",
                    release.ServerVersion,
                    $"http://{serverAddress}/{release.Name}/",
                    $"/api/{release.Name}_Test");
            }

            // Marks the last inserted connection, id 2 here, as the active one for profile 1; with
            // an empty release list the index would stay 0.
            cnn.Execute("UPDATE UserProfiles SET LastActiveConnectionId = ? WHERE Id = ?", index, userProfileConnectionId);
        }

        private class ReleaseDetail
        {
            public ReleaseDetail(string name, string serverVersion)
            {
                Name = name;
                ServerVersion = serverVersion;
            }

            public string Name { get; }

            public string ServerVersion { get; }
        }
    }
}
