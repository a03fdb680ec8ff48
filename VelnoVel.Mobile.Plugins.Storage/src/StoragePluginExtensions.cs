using System;
using System.Globalization;
using VelnoVel.Mobile.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Plugins.Storage
{
    /// <summary>
    /// Extension points for reaching storage from platform services and for schema checks.
    /// </summary>
    public static class StoragePluginExtensions
    {
        /// <summary>
        /// Provides the means to get the database - from the plugins container.
        /// </summary>
        public static IDbStore DbStore(this IPlatformServices platform)
        {
            // Resolves from the container each call, so the registered lifetime decides whether
            // the same store is returned.
            var result = IoC.Resolve<IDbStore>();
            return result;
        }

        /// <summary>
        /// The name is placed inside quotes, so callers must escape single quotes first, as
        /// TableExists does.
        /// </summary>
        public const string SqlTableExists = "SELECT EXISTS(SELECT 1 FROM sqlite_master WHERE tbl_name = '{0}')";

        /// <summary>
        /// Indicates whether the table already exists.
        /// </summary>
        public static bool TableExists(this IDbConnection cnn, string tableName)
        {
            // Single quotes are doubled so a name such as o'k stays one literal; null checks for
            // the empty name.
            var isTableAvailable = cnn.ExecuteScalar<bool>(string.Format(CultureInfo.InvariantCulture, SqlTableExists, (tableName ?? string.Empty).Replace("'", "''")));
            return isTableAvailable;
        }
    }
}
