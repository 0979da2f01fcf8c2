using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Win32;
using Brimeto.MGISSDK.Utilities;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using Brimeto.MGISSDK.Utilities.Properties;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Tells the user a new version is available and starts the updater utility
    /// </summary>
    public class UpdateManager
    {
        /// <summary>
        /// Holds the most recently constructed manager, and is null until a constructor has run.
        /// Nothing limits construction to one instance.
        /// </summary>
        private static UpdateManager _instance = null;
        private DateTime? _lastUpdateNotificationDateTime = null;
        private bool _startUpdateApplicationOnExit;
        private Version _appVersion;

        #region Update Properties/Methods

        public UpdateManager(Version appVersion, string appFolder, string dataFolder)
        {
            string versionStr = appVersion.ToString();
            
            //set the level in registry.
            Registry.SetValue("HKEY_LOCAL_MACHINE\\Software\\Brimeto\\" + appFolder, "UpdateLevel", versionStr);

            //set the value of this we can read it properly later.
            FieldSystemSettings.FieldSystemSettingsFolder = dataFolder;

            _appVersion = appVersion;
            // Each new instance replaces the one returned by Instance.
            _instance = this;
        }

        /// <summary>
        /// Singleton instance
        /// </summary>
        public static UpdateManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Start the updater application (run in background pulling package and executing msi file) when the 
        /// critical function (e.g. exiting field app) is complete.
        /// </summary>
        public bool StartUpdaterApplicationOnExit
        {
            get
            {
                return _startUpdateApplicationOnExit;
            }
            set
            {
                _startUpdateApplicationOnExit = value;
            }
        }

        /// <summary>
        /// Checks for updates and prompts the user to install if an update is available.
        /// </summary>
        /// <returns></returns>
        public bool CheckForUpdatesAndPromptUserToInstall(int sessionNotificationInterval, bool restartRequired)
        {
            bool retVal = false;
            CheckForUpdates();
            if (this.SoftwareUpdateAvailable)
            {
                // The interval is in days. For example, a last prompt at 09:00 with interval 1
                // gives no prompt until after 09:00 the next day. Interval 0 prompts on any later
                // check.
                if (((!_lastUpdateNotificationDateTime.HasValue) || (DateTime.Now > _lastUpdateNotificationDateTime.Value.AddDays(sessionNotificationInterval))))
                {
                    // Read before prompting, because PromptUserToInstallUpdate overwrites the
                    // timestamp.
                    bool isReminder = _lastUpdateNotificationDateTime.HasValue;
                    // True only when the user picks Yes, and only the YesNo dialog offers Yes.
                    retVal = (this.PromptUserToInstallUpdate(isReminder, restartRequired) == DialogResult.Yes);
                    Log.Instance.Info(string.Format("User prompted to install software update: response = {0}", retVal));
                    //Note that a new _lastUpdateNotificationDateTime is only returned in the overloaded version of this method
                    //with the out parameter for newUpdateNotificationDateTime.
                }
                else
                {
                    Log.Instance.Info("User not prompted to install software update (less than " + sessionNotificationInterval + " day since last prompt)");
                }
            }
            return retVal;
        }

        /// <summary>
        /// Checks for updates and prompts the user to install if an update is available.
        /// </summary>
        /// <returns></returns>
        public bool CheckForUpdatesAndPromptUserToInstall(int notificationInterval, bool restartRequired, DateTime? lastUpdateNotificationDateTime, out DateTime? newUpdateNotificationDateTime)
        {
            bool retVal = false;
            // The caller's timestamp replaces the stored one, so the caller keeps it between
            // sessions.
            _lastUpdateNotificationDateTime = lastUpdateNotificationDateTime;
            newUpdateNotificationDateTime = null;
            CheckForUpdates();
            if (this.SoftwareUpdateAvailable)
            {
                if ((!_lastUpdateNotificationDateTime.HasValue) || (DateTime.Now > _lastUpdateNotificationDateTime.Value.AddDays(notificationInterval)))
                {
                    bool isReminder = _lastUpdateNotificationDateTime.HasValue;
                    retVal = (this.PromptUserToInstallUpdate(isReminder, restartRequired) == DialogResult.Yes);
                    // Copied after the prompt so that it carries the time the prompt set. If the
                    // prompt returned before setting it, this is the value that was passed in. It
                    // stays null when no prompt is shown.
                    newUpdateNotificationDateTime = _lastUpdateNotificationDateTime;
                    Log.Instance.Info(string.Format("User prompted to install software update: response = {0}", retVal));
                }
                else
                {
                    Log.Instance.Info("User not prompted to install software update (less than " + notificationInterval + " day(s) since last prompt)");
                }
            }
            return retVal;
        }

        /// <summary>
        /// StartUpdateApplication starts the updater utility to apply updates.
        /// </summary>
        /// <param name="appType">Application that will be restarted after flash update</param>
        public void StartUpdaterApplication(ApplicationType appType)
        {
            // The updater is expected in the same folder as this assembly.
            string updaterPath = Path.Combine(Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath), "OBVANEXFieldUpdater.exe");
            Log.Instance.Info("Starting Updater utility");
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo();
                // The argument names the application the updater restarts. Any other type passes
                // no argument.
                switch (appType)
                {
                    case ApplicationType.RangefinderUtility:
                        psi.Arguments = "-rangefinder";
                        break;
                    case ApplicationType.TerraFlex:
                        psi.Arguments = "-terraflex";
                        break;
                    default:
                        psi.Arguments = "";
                        break;
                }
                psi.FileName = updaterPath;
                psi.UseShellExecute = false;
                Process.Start(psi);
            }
            catch (Exception x)
            {
                // Failures are logged and shown to the user rather than thrown, so the caller
                // carries on.
                Log.Instance.Error("Failed to start Updater utility", x);
                MessageBox.Show(Resources.FailedToApplyUpdates, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
        }


        /// <summary>
        /// Checks for available updates. The field system leaves the update it offers in Update.txt
        /// in its settings folder, one name=value a line: SoftwareUpdateLevel (the new software
        /// level), AllowSoftwareUpdatesViaComms and ThereAreJobsOrDataToReturn (true or false). A
        /// file that can't be read stays an update, one that could not be loaded.
        /// </summary>
        private void CheckForUpdates()
        {
            string updateFile = Path.Combine(FieldSystemSettings.FieldSystemSettingsFolder, "Update.txt");
            SettingsUpdateAvailable = File.Exists(updateFile);
            SoftwareUpdateAvailable = SettingsUpdateAvailable;
            IsValid = false;
            NewUpdateLevel = null;
            IsMajorMinorVersionUpgrade = false;
            if (!SettingsUpdateAvailable)
                return;

            try
            {
                Dictionary<string, string> values = new Dictionary<string, string>();
                foreach (string line in File.ReadAllLines(updateFile))
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                        values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
                NewUpdateLevel = new Version(values["SoftwareUpdateLevel"]);
                AllowSoftwareUpdatesViaComms = bool.Parse(values["AllowSoftwareUpdatesViaComms"]);
                ThereAreJobsOrDataToReturn = bool.Parse(values["ThereAreJobsOrDataToReturn"]);
                IsValid = true;
            }
            catch (Exception x)
            {
                Log.Instance.Error("Failed to read the update information", x);
                return;
            }
            SoftwareUpdateAvailable = NewUpdateLevel > _appVersion;
            IsMajorMinorVersionUpgrade = new Version(NewUpdateLevel.Major, NewUpdateLevel.Minor) > new Version(_appVersion.Major, _appVersion.Minor);
        }

        #region Update properties

        public bool SoftwareUpdateAvailable { get; set; }
        public Version NewUpdateLevel { get; set; }
        private bool SettingsUpdateAvailable { get; set; }
        private bool IsValid { get; set; }
        private bool IsMajorMinorVersionUpgrade { get; set; }
        private bool ThereAreJobsOrDataToReturn { get; set; }
        private bool AllowSoftwareUpdatesViaComms { get; set; }
        #endregion

        #endregion




        /// <summary>
        /// Prompts the user to install the updated application
        /// </summary>
        /// <returns></returns>
        public DialogResult PromptUserToInstallUpdate(bool isReminder, bool restartRequired)
        {
            // Returns OK without a dialog or a timestamp change when no settings update is
            // flagged, whatever SoftwareUpdateAvailable holds.
            if (!SettingsUpdateAvailable)
            {
                return DialogResult.OK;
            }

            // The timestamp is not set on this path, so an invalid update is reported again at
            // every check.
            if (!IsValid)
            {
                // We can't use this newer version because we did not understand its format.
                return MessageBox.Show(Resources.NewSettingsCouldNotBeLoaded, "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }

            _lastUpdateNotificationDateTime = DateTime.Now; //indicate that we've prompted the user
            string caption = isReminder ? Resources.UpdateReminderCaption : Resources.NewUpdateCaption;
            string message = string.Empty;
            if (SoftwareUpdateAvailable)
                message += Resources.ApplicationUpdateAvailable;
            else
                message += Resources.SettingsUpdateAvailable;

            // The order matters here. The comms setting is checked before the version and
            // pending-data rules, and only the final branch offers Yes.
            if (!AllowSoftwareUpdatesViaComms)
            {
                message += "\r\n" + Resources.SupervisorUpdate;
                return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            else if (IsMajorMinorVersionUpgrade && ThereAreJobsOrDataToReturn)
            {
                message += "\r\n" + Resources.UpdatesCannotBeApplied;
                return MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            else
            {
                if (restartRequired)
                    message += "\r\n" + Resources.ApplyUpdateWithRestart;
                else
                    message += "\r\n" + Resources.ApplyUpdateWithAppClose;
                // No (Button2) is the default button.
                return MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            }
        }
    }

}
