using VelnoVel.Mobile.Core;

namespace VelnoVel.Mobile.WorkManager.Features
{
    public static class FeatureExtensions
    {
        /// <summary>
        /// Goes through the IFeatures registry by name, so the result follows whatever toggle is
        /// registered under that name.
        /// </summary>
        public static bool CanAddAndEditSpares(this IFeatures features)
        {
            return features.IsEnabled(AddAndEditSparesToggle.ToggleName);
        }

        /// <summary>
        /// Determines if the server targeted supports the add and edit spares features
        /// </summary>
        /// <param name="features"></param>
        /// <param name="serverVersion"></param>
        public static bool CanAddAndEditSpares(this IFeatures features, string serverVersion)
        {
            // Bypasses the registry and tests the supplied version directly, for example for a
            // connection that is not the active one.
            AddAndEditSparesToggle addAndEditSparesToggle = new AddAndEditSparesToggle();
            return addAndEditSparesToggle.IsEnabled(serverVersion);
        }

		//------------------------------------------------------------------------------
		/// <summary>
		/// Determines if the add and edit spares phase two features are enabled
		/// </summary>
		/// <param name="features"></param>
		public static bool CanAddAndEditSparesPhase2(this IFeatures features)
		{
			return features.IsEnabled (AddAndEditSparesPhase2Toggle.ToggleName);
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// Determines if the server targeted supports the add and edit spares phase two features
		/// </summary>
		/// <param name="features"></param>
		/// <param name="serverVersion"></param>
		public static bool CanAddAndEditSparesPhase2(this IFeatures features, string serverVersion)
		{
			// Uses a new toggle instance so a version other than the active one can be checked.
			// The features argument is not used.
			AddAndEditSparesPhase2Toggle addAndEditSparesPhase2Toggle = new AddAndEditSparesPhase2Toggle();
			return addAndEditSparesPhase2Toggle.IsEnabled(serverVersion);
		}

		//------------------------------------------------------------------------------
		/// <summary>
		/// Determine if server supports the Downtimes feature on a workorder
		/// </summary>
		/// <param name="features"></param>
		/// <returns></returns>
		public static bool CanUseDowntimes(this IFeatures features, string serverVersion)
        {
            // The serverVersion parameter is ignored; the result depends only on the registered
            // Downtimes toggle, which is tied to 5.16.3.
            return features.IsEnabled(Ok516Sp3Toggle.ToggleName);
        }

		//------------------------------------------------------------------------------
		/// <summary>
		/// Determine if the feature can be enabled and the server is capable of receiving
		/// failure analysis messages from device
		/// </summary>
		/// <param name="features"></param>
		/// <returns></returns>
		public static bool CanAddWorkOrderFailureAnalysis(this IFeatures features)
        {
            return features.IsEnabled(AddWorkOrderFailureAnalysisToggle.ToggleName);
        }

		//------------------------------------------------------------------------------
		/// <summary>
		/// Determine if the server is capable of receiving
		/// failure analysis messages from device
		/// </summary>
		/// <param name="features"></param>
		/// <param name="serverVersion"></param>
		public static bool CanAddWorkOrderFailureAnalysis(this IFeatures features, string serverVersion)
        {
            // Checks the given version against 5.13.4 regardless of how IFeatures is set up.
            AddWorkOrderFailureAnalysisToggle addWorkOrderFailureAnalysisToggle = new AddWorkOrderFailureAnalysisToggle();
            return addWorkOrderFailureAnalysisToggle.IsEnabled(serverVersion);
        }

		public static bool CanCreateWorkOrder(this IFeatures features)
        {
            return features.IsEnabled(CreateWorkOrderToggle.ToggleName);
        }

        /// <summary>
        /// Determine if the feature can be enabled and the server is capable of receiving Type of Work values from the device.
        /// </summary>
        /// <param name="features"></param>
        /// <returns></returns>
        public static bool CanAddWorkOrderTypeOfWork(this IFeatures features)
        {
            // Type of Work is controlled by Ok514Sp1Toggle, which requires server 5.14.1 or later.
            return features.IsEnabled(Ok514Sp1Toggle.ToggleName);
        }

        /// <summary>
        /// Determine if the server capable of receiving Type of Work values from the device.
        /// </summary>
        /// <param name="features"></param>
        /// <param name="serverVersion"></param>
        /// <returns></returns>
        public static bool CanAddWorkOrderTypeOfWork(this IFeatures features, string serverVersion)
        {
            // Evaluates the given version directly instead of going through the registry.
            Ok514Sp1Toggle ok514SP1Toggle = new Ok514Sp1Toggle();
            return ok514SP1Toggle.IsEnabled(serverVersion);
        }

        /// <summary>
        /// Determines whether the server supports "new downtimes" feature.
        /// </summary>
        public static bool CanAddDowntimes(this IFeatures features)
        {
            // Shares Ok516Sp3Toggle with CanUseDowntimes and CanAddLabourStartStop, so all three
            // switch on together.
            return features.IsEnabled(Ok516Sp3Toggle.ToggleName);
        }

		public static bool CanAddLabourStartStop(this IFeatures features)
        {
            // Labour start and stop is controlled by the Downtimes toggle.
            return features.IsEnabled(Ok516Sp3Toggle.ToggleName);
        }

		/// <summary>
		/// Determine if we can offer service user options to toggle on or off signature capture steps
		/// </summary>
		/// <param name="features"></param>
		/// <returns></returns>
		public static bool CanToggleWorkSignOffSignatureSteps(this IFeatures features)
        {
            // Needs server 5.17.0 or later through Ok517Sp0Toggle.
            return features.IsEnabled(Ok517Sp0Toggle.ToggleName);
        }

		/// <summary>
		/// Determine if we can upload to server's temporary store
		/// </summary>
		/// <param name="features"></param>
		/// <returns></returns>
		public static bool CanUploadServerTemporaryDocuments(this IFeatures features)
        {
            // Needs server 5.18.0 or later through Ok518Sp0Toggle.
            return features.IsEnabled(Ok518Sp0Toggle.ToggleName);
        }
	}
}
