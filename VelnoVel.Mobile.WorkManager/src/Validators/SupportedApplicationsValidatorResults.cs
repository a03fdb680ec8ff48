/*
 * Holds the outcome of a check for external applications that can open a file: a list of
 * SupportedApplication descriptions and a flag saying whether one is installed. Each description
 * lists the MIME types it handles and whether it is view-only, and Match tests a request against
 * both.
 */
using System.Collections.Generic;
using System.Linq;

namespace VelnoVel.Mobile.WorkManager.Validators
{
    public class SupportedApplication
    {
        public SupportedApplication(string name, string packageName, string appStoreUrl, List<string> fileMimeTypes, bool viewOnly)
        {
            Name = name;
            PackageName = packageName;
            AppStoreUrl = appStoreUrl;
            // The caller's list is stored as given, so later changes the caller makes to it show
            // up here.
            FileMimeTypes = fileMimeTypes;
            ViewOnly = viewOnly;
        }

        public bool ViewOnly { get; }

        public string PackageName { get; }

        public List<string> FileMimeTypes { get; }

        public string Name { get; }

        public string AppStoreUrl { get; }

        /// <summary>
        /// Both parts must hold: an exact, case-sensitive MIME string and the same view-only flag,
        /// so a view-only app never matches a request with viewOnly false; a null FileMimeTypes
        /// makes Any throw.
        /// </summary>
        public bool Match(string mimeType, bool viewOnly)
        {
            return FileMimeTypes.Any(x => x == mimeType) && ViewOnly == viewOnly;
        }
    }

    public class SupportedApplicationsValidatorResults
    {
        public SupportedApplicationsValidatorResults(bool hasInstalledApplication, List<SupportedApplication> supportedApplications)
        {
            HasInstalledApplication = hasInstalledApplication;
            SupportedApplications = supportedApplications;
        }

        public List<SupportedApplication> SupportedApplications { get; }

        public bool HasInstalledApplication { get; }
    }
}
