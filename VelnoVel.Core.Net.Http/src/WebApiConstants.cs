/*
 * Collects the string constants shared by client and server code: the authentication route, a
 * route key, action path placeholders, claim names, media types and message header names. Being
 * const, the values are copied into calling assemblies at compile time, so changing one requires
 * those callers to be rebuilt.
 */
namespace VelnoVel.Core.Net.Http
{
    public static class WebApiConstants
    {
        #region Constant Fields

        /// <summary>
        /// Begins with a slash, so it is meant to be combined with a base address rather than
        /// another path segment.
        /// </summary>
        public const string AuthenticationEndpoint = "/api/Identity/Authenticate";
        /// <summary>
        /// Route key in camel case; it differs in casing from the ConnectionName header and claim,
        /// so the values are not interchangeable in case-sensitive lookups.
        /// </summary>
        public const string RouteConnection = "connectionName";

        #endregion
        #region Sub-Classes

        /// <summary>
        /// Placeholder tokens in braces that stand for a Code or Id value inside action route
        /// templates.
        /// </summary>
        public static class ActionPaths
        {
            #region Constants

            public const string Code = "{Code}";
            public const string Id = "{Id}";

            #endregion
        }
        /// <summary>
        /// Claim type names; several share their text with MessageHeaders values, such as ApiKey
        /// and SessionId, but Connection maps to ConnectionName.
        /// </summary>
        public static class IdentityClaims
        {
            #region Constants

            public const string ApiKey = "ApiKey";
            public const string ApiKeyType = "ApiKeyType";
            public const string Connection = "ConnectionName";
            public const string CreatedOn = "CreatedOn";
            public const string SessionId = "SessionId";
            public const string UserId = "UserId";

            #endregion
        }
        /// <summary>
        /// Vendor media types use the +json structured syntax suffix, so each body is JSON while
        /// the type names the payload shape, such as a sync entity batch or a mobile profile.
        /// </summary>
        public static class MediaTypes
        {
            #region Constants

            public const string ApplicationOctetStream = "application/octet-stream";
            public const string BrowseMediaType = "application/vnd.fendezo.browsecollection+json";
            public const string EntityCollectionMediaTypeJson = "application/vnd.fendezo.entitycollection+json";
            public const string EntityMediaTypeJson = "application/vnd.fendezo.entity+json";
            public const string JsonMediaType = "application/json";
            public const string LookupMediaType = "application/vnd.fendezo.lookupcollection+json";
            public const string MenuMediaTypeJson = "application/vnd.fendezo.menu+json";
            public const string NotificationMediaTypeJson = "application/vnd.fendezo.notification+json";
            public const string PatchMediaTypeJson = "application/vnd.fendezo.patch+json";
            public const string SyncEntityBatchMediaTypeJson = "application/vnd.fendezo.syncentitybatch+json";
            public const string MobileProfileMediaTypeJson = "application/vnd.fendezo.mobileprofile+json";
            #endregion
        }

        /// <summary>
        /// Header names; ContentType and Location match standard HTTP headers, while the others are
        /// custom names.
        /// </summary>
        public static class MessageHeaders
        {
            #region Constants

            public const string ApiKey = "ApiKey";
            public const string ConnectionName = "ConnectionName";
            public const string ContentType = "Content-Type";
            public const string CultureInfo = "CultureInfo";
            public const string FileName = "FileName";
            public const string IsRestricted = "IsRestricted";
            public const string Location = "Location";
            public const string ResourceId = "ResourceId";
            public const string SessionId = "SessionId";
            public const string Version = "Version";

            #endregion
        }
        #endregion
    }
}
