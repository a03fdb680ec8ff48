/*
 * Shows the app's settings screen. It loads the preference tree from XML, wires click handlers to
 * settings view model commands, and fills in every title and summary from localized resources.
 * While the fragment is resumed it listens to the default shared preferences. Each change can open
 * an alert or a disclaimer, or copy the log level or image size into the view model, and then
 * refreshes the sync interval summary. Setup has to run after the XML is inflated, and changes are
 * handed to the view model on pause.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.Preference;
using Plugin.Media.Abstractions;
using VelnoVel.Core.Logging;
using VelnoVel.Mobile.Core;
using VelnoVel.Mobile.Core.Controls;
using VelnoVel.Mobile.Core.Views;
using VelnoVel.Mobile.Core.Views.Fragments;
using VelnoVel.Mobile.WorkManager.Resources;
using VelnoVel.Mobile.WorkManager.Sync;
using VelnoVel.Mobile.WorkManager.ViewModels;

namespace VelnoVel.Mobile.WorkManager.Views
{
    [Register("velnovel.mobile.workmanager.views.SettingsFragment")]
    public class SettingsFragment : MxpPreferenceFragment, ISharedPreferencesOnSharedPreferenceChangeListener
    {
        /// <summary>
        /// Constructor that Xamarin.Android uses when it wraps an existing Java instance instead of
        /// creating a new one.
        /// </summary>
        public SettingsFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public SettingsFragment()
        {
        }

        #region IOnSharedPreferenceChangeListener

        /// <summary>
        /// The shared preferences listener calls this for each changed key. It only acts while the
        /// fragment is resumed, between OnResume and OnPause. Because the alert commands are
        /// awaited, the summary refresh at the end runs only after they finish.
        /// </summary>
        public async void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key)
        {
            // A null key skips the switch, but the sync interval summary is still refreshed below.
            if (key != null)
            {
                switch (key)
                {
                    case "SyncOn":
                        // Passes false here; the interval branch below passes true to the same
                        // alert command.
                        await SettingsViewModel.ShowTurnSyncOffAlertCommand.ExecuteAsync(false);
                        break;
                    case "SyncIntervalMinutes":
                        // Only an interval of exactly 0 raises the turn-off alert; any other value
                        // just gets its summary refreshed after the switch.
                        if (SettingsViewModel.Settings.SyncIntervalMinutes == 0)
                        {
                            await SettingsViewModel.ShowTurnSyncOffAlertCommand.ExecuteAsync(true);
                        }
                        break;
                    case "FeedbackOn":
                        // Sends the switch's new checked state, so the disclaimer knows whether
                        // feedback was turned on or off.
                        await SettingsViewModel.ShowFeedbackDisclaimerCommand.ExecuteAsync(_preferenceFeedback.Checked);
                        break;
                    case "LogLevel":
                        // The list's stored value is an enum member name, so it parses straight
                        // back to LogLevel; the summary is then rebuilt to show the new level.
                        LogLevel selectedLoggingLevel = (LogLevel)Enum.Parse(typeof(LogLevel), _preferenceLogLevel.Value);
                        SettingsViewModel.Settings.LogLevel = selectedLoggingLevel;
                        TranslateLoggingVerbosity();
                        break;
                    case "ImagesSize":
                        // The entry values are PhotoSize member names, such as "Medium", so
                        // Enum.Parse maps the choice back to the enum before the summary is
                        // retranslated.
                        PhotoSize photoSize = (PhotoSize)Enum.Parse(typeof(PhotoSize), _preferenceImageSize.Value);
                        SettingsViewModel.Settings.ImageSize = photoSize;
                        TranslateImageSize();
                        break;
                }
            }

            OnUpdatePreferences();
        }

        #endregion

        #region Private Data

        private Preference _preferenceEmailLogs;
        private ListPreference _preferenceLogLevel;
        private ListPreference _preferenceImageSize;
        private Preference _preferenceSyncDeleteUserData;
        private Preference _preferenceSyncReset;
        private Preference _preferencePrivacyPolicy;
        private Preference _preferenceRateApp;
        private Preference _preferenceRecentChanges;

        private SwitchPreferenceCompat _preferenceAlertsOn;
        private SwitchPreferenceCompat _preferenceFeedback;
        private Preference _preferenceAlertsOnOreo;
        private Preference _preferenceAlertsVibrate;
        private Preference _preferenceAlertsPlaySound;

        #endregion

        #region Avoid Naming Collisions with Base Fragment

        /// <summary>
        /// Null when the bound view model does not implement ISettingsViewModel; most members below
        /// dereference it without a check.
        /// </summary>
        public ISettingsViewModel SettingsViewModel => ViewModel as ISettingsViewModel;

        #endregion

        #region Fragment

        /// <summary>
        /// FindPreference only works once OnCreatePreferences has inflated the XML, which happens
        /// during OnCreate, so setup waits until here. Titles are translated after setup, and
        /// TranslateImageSize reads the view model's image size.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            SetupPreferences();
            TranslatePreferences();
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Mxp.Logger.Trace("SettingsStore Contents: {0}", Mxp.Platform.SettingsStore.ToString());
        }

        #endregion

        #region PreferenceFragmentCompat

        /// <summary>
        /// Both arguments are ignored, so the whole Settings XML becomes the root preference
        /// screen.
        /// </summary>
        public override void OnCreatePreferences(Bundle p0, string p1)
        {
            AddPreferencesFromResource(Resource.Xml.Settings);
        }

        /// <summary>
        /// Chooses the dialog for preferences that open one: the custom seek bar dialog, or the
        /// standard list dialog keyed by the preference key. For any other type, dialogFragment
        /// stays null and nothing is shown.
        /// </summary>
        public override void OnDisplayPreferenceDialog(Preference preference)
        {
            PreferenceDialogFragmentCompat dialogFragment = null;

            if (preference is MxpAppCompatSeekBarPreference)
            {
                dialogFragment = MxpAppCompatSeekBarPreferenceDialog.NewInstance(Activity, preference);
            }
            else if (preference is ListPreference)
            {
                dialogFragment = ListPreferenceDialogFragmentCompat.NewInstance(preference.Key);
            }

            if (dialogFragment != null)
            {
                // PreferenceDialogFragmentCompat finds its preference through its target fragment,
                // so the target must be this fragment. The tag becomes, for example,
                // "SettingsLogLevel".
                dialogFragment.SetTargetFragment(this, 0);
                dialogFragment.Show(ParentFragmentManager, "Settings" + preference.Key);
            }
        }

        public override void OnPause()
        {
            // The listener is removed before the view model saves, so no preference writes made
            // while saving reach OnSharedPreferenceChanged.
            PreferenceManager.GetDefaultSharedPreferences(this.Activity).UnregisterOnSharedPreferenceChangeListener(this);
            SettingsViewModel?.SaveSettingChanges();
            base.OnPause();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Update Title
            this.SetToolBarTitle(AppResources.PageSettings);

            // Force update to some preferences
            OnUpdatePreferences();

            // The listener is registered last, after the summary refresh above, and OnPause
            // removes it again.
            PreferenceManager.GetDefaultSharedPreferences(this.Activity).RegisterOnSharedPreferenceChangeListener(this);
        }

        /// <summary>
        /// Puts the current interval into the localized description; an interval of 15 gives that
        /// text with 15 in its placeholder.
        /// </summary>
        private void OnUpdatePreferences()
        {
            // Sync interval preference
            this.TranslatePreference("SyncIntervalMinutes", AppResources.SettingsSyncIntervalMinutes, string.Format(CultureInfo.CurrentUICulture, AppResources.SettingsSyncIntervalMinutesDescription, SettingsViewModel.Settings.SyncIntervalMinutes));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Caches the preference objects by key and hooks their click handlers to view model
        /// commands. It also seeds the feedback switch, the log level and the image size from the
        /// view model's settings.
        /// </summary>
        private void SetupPreferences()
        {
            // Alerts
            _preferenceAlertsOn = (SwitchPreferenceCompat)FindPreference("AlertsOn");
            _preferenceAlertsOnOreo = FindPreference("AlertsOnOreo");
            _preferenceAlertsVibrate = FindPreference("AlertsVibrate");
            _preferenceAlertsPlaySound = FindPreference("AlertsPlaySound");

            // Feedback
            _preferenceFeedback = (SwitchPreferenceCompat)FindPreference("FeedbackOn");
            _preferenceFeedback.Checked = SettingsViewModel.Settings.FeedbackOn;

            // Show only appropriate version specific alert settings
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                _preferenceAlertsOn.Visible = false;
                _preferenceAlertsVibrate.Visible = false;
                _preferenceAlertsPlaySound.Visible = false;
                _preferenceAlertsOnOreo.Visible = true;
                _preferenceAlertsOnOreo.PreferenceClick += (sender, args) => ShowSyncNotificationSettings();
            }
            else
            {
                _preferenceAlertsOnOreo.Visible = false;
            }

            // Recent Changes
            _preferenceRecentChanges = FindPreference("RecentChanges");
            _preferenceRecentChanges.PreferenceClick += (sender, args) => SettingsViewModel.ShowRecentChangesCommand.Execute(null);

            // Sync Profile preferences
            _preferenceSyncReset = FindPreference("SyncResetProfile");
            _preferenceSyncReset.PreferenceClick += (sender, args) => SettingsViewModel.ResetSyncProfileCommand.Execute(null);
            _preferenceSyncDeleteUserData = FindPreference("SyncDeleteUserData");
            _preferenceSyncDeleteUserData.PreferenceClick += (sender, args) => SettingsViewModel.DeleteUserDataCommand.Execute(null);

            // Logging preferences
            _preferenceEmailLogs = FindPreference("EmailLogs");
            _preferenceEmailLogs.PreferenceClick += (sender, args) => SettingsViewModel.EmailDeviceLogsCommand.Execute(null);
            _preferenceLogLevel = (ListPreference)FindPreference("LogLevel");
            // Selects by index, so the list entries must be in the same order as LogLevel's
            // integer values.
            _preferenceLogLevel.SetValueIndex((int)SettingsViewModel.Settings.LogLevel);

            // Images preferences
            _preferenceImageSize = (ListPreference)FindPreference("ImagesSize");
            _preferenceImageSize.Title = AppResources.SettingsImageSize;
            _preferenceImageSize.DialogTitle = AppResources.SettingsImageSize;
            // Builds the visible labels from the entry values: value "Medium" looks up resource
            // "EnumImageSizeMedium". The values stay as enum names for the parse in
            // OnSharedPreferenceChanged.
            List<string> entries = new List<string>();
            foreach (string val in _preferenceImageSize.GetEntryValues())
            {
                entries.Add(AppResources.ResourceManager.GetString("EnumImageSize" + val));
            }
            _preferenceImageSize.SetEntries(entries.ToArray());
            // Like the log level, this relies on entry order matching PhotoSize's integer values.
            _preferenceImageSize.SetValueIndex((int)SettingsViewModel.Settings.ImageSize);

            // Privacy Policy preferences
            _preferencePrivacyPolicy = FindPreference("PrivacyPolicy");
            _preferencePrivacyPolicy.PreferenceClick += (sender, args) => SettingsViewModel.ShowPrivacyPolicyCommand.Execute(null);

            // Rate this app preferences
            _preferenceRateApp = FindPreference("RateThisApp");
            _preferenceRateApp.PreferenceClick += (sender, args) => SettingsViewModel.RateThisAppCommand.Execute("com.example.workmanager");
        }

        /// <summary>
        /// Checks the API level again, then casts the resolved ISyncNotifier to the concrete
        /// SyncNotifier to open the channel settings.
        /// </summary>
        private void ShowSyncNotificationSettings()
        {
            if ((int)Build.VERSION.SdkInt >= 26)
            {
                ((SyncNotifier)Mxp.IoC.Resolve<ISyncNotifier>()).ShowSyncNotificationSettings();
            }
        }

        private void TranslateAlertsPreferences()
        {
            this.TranslatePreference("Alerts", AppResources.Alerts, string.Empty);
            this.TranslatePreference("AlertsOn", AppResources.AlertsOn, AppResources.AlertsOnDescription);
            this.TranslatePreference("AlertsOnOreo", AppResources.AlertsOn, AppResources.AlertsOnDescription);
            this.TranslatePreference("AlertsVibrate", AppResources.AlertsVibrate, AppResources.AlertsVibrateDescription);
            this.TranslatePreference("AlertsPlaySound", AppResources.AlertsPlaySound, AppResources.AlertsPlaySoundDescription);
        }

        private void TranslateImagesPreferences()
        {
            this.TranslatePreference("Images", AppResources.Images, string.Empty);
            this.TranslatePreference("ResizeImages", AppResources.ResizeImages, AppResources.ResizeImagesDescription);
            TranslateImageSize();
        }

        private void TranslateFeedbackPreferences()
        {
            this.TranslatePreference("Feedback", AppResources.SettingsFeedback, string.Empty);
            this.TranslatePreference("FeedbackOn", AppResources.SettingsFeedbackOn, AppResources.SettingsFeedbackOnDescription);
        }

        private void TranslateLoggingVerbosity()
        {
            // The invariant culture keeps the fixed "description (level)" layout, with the
            // LogLevel member name in parentheses.
            this.TranslatePreference("LogLevel", AppResources.SettingsLogLevel, string.Format(CultureInfo.InvariantCulture, "{0} ({1})", AppResources.SettingsLogLevelDescription, SettingsViewModel.Settings.LogLevel));
        }

        private void TranslateImageSize()
        {
            string val = AppResources.ResourceManager.GetString("EnumImageSize" + SettingsViewModel.Settings.ImageSize.ToString());
            // ListPreference uses its summary as a format string, so each '%' in the label is
            // doubled to show as a literal percent sign.
            this.TranslatePreference("ImagesSize", AppResources.SettingsImageSize, val.Replace("%", "%%"));
        }

        /// <summary>
        /// Sets titles and summaries for every preference group; the alerts group covers both the
        /// pre-Oreo and the Oreo entries, even though only one of them is visible.
        /// </summary>
        private void TranslatePreferences()
        {
            TranslateSyncPreferences();
            TranslateAlertsPreferences();
            TranslateImagesPreferences();
            TranslateFeedbackPreferences();
            TranslateSupportPreferences();
            TranslateAboutPreferences();
        }

        private void TranslateAboutPreferences()
        {
            this.TranslatePreference("About", AppResources.SettingsAbout, string.Empty);
            // The server URL and version shown below come from the active user profile's
            // connection in the app state.
            this.TranslatePreference("Version", AppResources.SettingsAboutVersion, Mxp.Platform.PackageInfo.GetPackageVersion().ToString());
            this.TranslatePreference("ServerUrl", AppResources.SettingsServerUrl, Mxp.App.State().ActiveUserProfileConnection.ServerUrl);
            this.TranslatePreference("ServerVersion", AppResources.SettingsServerVersion, Mxp.App.State().ActiveUserProfileConnection.ServerVersion);
            this.TranslatePreference("PrivacyPolicy", AppResources.SettingsPrivacyPolicy, string.Empty);
            this.TranslatePreference("RateThisApp", AppResources.SettingsRateThisApp, string.Empty);
            this.TranslatePreference("RecentChanges", AppResources.SettingsRecentChanges, string.Empty);
        }

        private void TranslateSupportPreferences()
        {
            this.TranslatePreference("Support", AppResources.SettingsSupport, string.Empty);
            this.TranslatePreference("Logging", AppResources.SettingsLogging, string.Empty);
            this.TranslatePreference("EmailLogs", AppResources.SettingsEmailLogs, AppResources.SettingsEmailLogsDescription);
            TranslateLoggingVerbosity();
        }

        private void TranslateSyncPreferences()
        {
            this.TranslatePreference("Sync", AppResources.SettingsSync, string.Empty);
            this.TranslatePreference("SyncBackground", AppResources.SettingsSyncBackground, string.Empty);
            this.TranslatePreference("SyncOn", AppResources.SettingsSyncOn, AppResources.SettingsSyncOnDescription);
            this.TranslatePreference("SyncWifiOnly", AppResources.SettingsSyncWifiOnly, AppResources.SettingsSyncWifiOnlyDescription);
            this.TranslatePreference("SyncDocumentsWifiOnlyDisabled", AppResources.SettingsSyncDocumentsWifiOnly, AppResources.SettingsSyncDocumentsWifiOnlyDescription);
            this.TranslatePreference("SyncResetProfile", AppResources.SettingsSyncResetProfile, AppResources.SettingsSyncResetProfileDescription);
            this.TranslatePreference("SyncDeleteUserData", AppResources.SettingsSyncDeleteUserData, AppResources.SettingsSyncDeleteUserDataDescription);
        }

        #endregion
    }
}
