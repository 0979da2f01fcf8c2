/*
 * Holds the texts as fixed English constants, so each use is bound at compile time and no lookup
 * by culture takes place.
 */
namespace Brimeto.MGISSDK.Utilities.Properties
{
    /// <summary>
    /// The texts the update manager shows.
    /// </summary>
    internal static class Resources
    {
        internal const string FailedToApplyUpdates = "The updates could not be applied.";
        internal const string NewSettingsCouldNotBeLoaded = "New settings are available but could not be loaded.";
        /// <summary>
        /// There are two captions: one for a reminder and one for a newly found update.
        /// </summary>
        internal const string UpdateReminderCaption = "Update reminder";
        internal const string NewUpdateCaption = "Update available";
        internal const string ApplicationUpdateAvailable = "A new version of the application is available.";
        internal const string SettingsUpdateAvailable = "New settings are available.";
        internal const string SupervisorUpdate = "Ask your supervisor to apply the update.";
        internal const string UpdatesCannotBeApplied = "The update cannot be applied until all jobs and data have been returned.";
        /// <summary>
        /// The two confirmation prompts differ only in what applying leads to: the device
        /// restarting or the application closing.
        /// </summary>
        internal const string ApplyUpdateWithRestart = "Apply the update now? The device will restart.";
        internal const string ApplyUpdateWithAppClose = "Apply the update now? The application will close.";
    }
}
