using System;
using System.Net;
using System.Text;
using Brimeto.MGISSDK.Utilities;
using Brimeto.OBVANEX.DataExchange;
using Brimeto.OBVANEX.Resources;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    /// <summary>
    /// Object to show errors that occurred during syncing.
    /// </summary>
    public class SyncErrorInfo
    {
        /// <summary>
        /// Status for connecting to the server (WiFi only vs connected)
        /// </summary>
        public ConnectionStatus ConnectionStatus { get; set; }

        /// <summary>
        /// The most recent web exception we received.
        /// </summary>
        public WebException LastWebException { get; set; }

        /// <summary>
        /// The number of projects/templates that were lost (deleted).
        /// </summary>
        public int LostEntityCount { get; set; }

        /// <summary>
        /// The number of forms that are still waiting to be sent.
        /// </summary>
        public int UnsentEntityCount { get; set; }

        /// <summary>
        /// The number of missing image files.
        /// </summary>
        public int MissingImageCount { get; set; }

        /// <summary>
        /// Indicates if an error occurred attempting to write an image file to the database.
        /// </summary>
        public bool ImageStoreError { get; set; }

        /// <summary>
        /// Returns <c>true</c> if an error occurred.  This can be a connection error or a .Net error.
        /// </summary>
        public bool ErrorOccurred
        {
            // UnsentEntityCount is deliberately not part of this check, so forms waiting to be
            // sent alone do not count as an error.
            get { return ConnectionErrorOccurred || LastWebException != null || LostEntityCount > 0 || MissingImageCount > 0 || ImageStoreError; }
        }

        /// <summary>
        /// Returns <c>true</c> if a connection error occurred.
        /// </summary>
        public bool ConnectionErrorOccurred { get { return ConnectionStatus != ConnectionStatus.ConnectedAuthorized; } }

        /// <summary>
        /// Returns <c>true</c> if a critical error occured that would cause the sync process to end.
        /// </summary>
        public bool CriticalErrorOccurred { get { return LostEntityCount > 0; } }

        /// <summary>
        /// Returns a short error message for the connection status.  This is what appears in the left panel.
        /// </summary>
        /// <param name="connectionStatus">Status of connecting to server.</param>
        /// <returns>Error string (if there is one), otherwise String.Empty.</returns>
        public static string GetShortConnectionError(ConnectionStatus connectionStatus)
        {
            // Every status except ConnectedAuthorized maps to a message; ConnectedAuthorized, or
            // any value not listed, yields an empty string.
            string errorMsg = string.Empty;

            switch (connectionStatus)
            {
                case ConnectionStatus.NotConnected:
                    errorMsg = TerraFlexStrings.NotConnected;
                    break;
                case ConnectionStatus.NotConnectedWifiOnly:
                    errorMsg = TerraFlexStrings.NoWiFiNetwork;
                    break;
                case ConnectionStatus.ConnectedNotAuthorized:
                    errorMsg = TerraFlexStrings.AuthorizingEllipsis;
                    break;
                case ConnectionStatus.ConnectedAuthorizationFailed:
                    errorMsg = TerraFlexStrings.AuthorizationFailed;
                    break;
                case ConnectionStatus.ConnectedAuthorized:
                    break;
            }

            return errorMsg;
        }

        /// <summary>
        /// Returns a detailed error message for the connection status.  This is what appears in the popup.
        /// </summary>
        /// <param name="connectionStatus">Status of connecting to server.</param>
        /// <returns>Error string (if there is one), otherwise String.Empty.</returns>
        public static string GetDetailedConnectionError(ConnectionStatus connectionStatus)
        {
            string errorMsg = string.Empty;

            switch (connectionStatus)
            {
                case ConnectionStatus.NotConnected:
                    errorMsg = GetCannotConnectToServerError();
                    break;
                case ConnectionStatus.NotConnectedWifiOnly:
                    errorMsg = TerraFlexStrings.SyncOnWiFiOnlyAndNoWiFi;
                    break;
                case ConnectionStatus.ConnectedNotAuthorized:
                    errorMsg = TerraFlexStrings.UserCredentialsAreBeingVerified;
                    break;
                case ConnectionStatus.ConnectedAuthorizationFailed:
                    errorMsg = TerraFlexStrings.UserCredentialsAreInvalid;
                    break;
                case ConnectionStatus.ConnectedAuthorized:
                    break;
            }

            return errorMsg;
        }

        /// <summary>
        /// Returns a nicely formatted error message.
        /// </summary>
        public static string GetCannotConnectToServerError()
        {
            // A custom server path is named in the message so the user can see which server
            // failed; the default server gets the generic wording.
            string errorMsg;

            string serverPath = SettingsManager.Instance.ServerPath;
            if (serverPath != SettingsManager.DefaultServerPath)
                errorMsg = TerraFlexStrings.CannotConnectToNamedServerCheckConnectionFormat(serverPath);
            else
                errorMsg = TerraFlexStrings.CannotConnectToServerCheckConnection;

            return errorMsg;
        }

        /// <summary>
        /// Return a short (10 characters or less) error message.  Used to show sync status in the project list screen.
        /// </summary>
        /// <returns>Error string (if there is one), otherwise String.Empty.</returns>
        public string GetShortErrorMessage()
        {
            string errorMsg = string.Empty;

            // Connection errors take priority; other error sources produce one generic short text,
            // keeping the result short for the project list.
            if (ConnectionErrorOccurred)
                errorMsg = GetShortConnectionError();
            else if (LastWebException != null || LostEntityCount > 0 || MissingImageCount > 0 || ImageStoreError)
                errorMsg = TerraFlexStrings.ErrorsOccurred;

            return errorMsg;
        }

        /// <summary>
        /// Returns an detailed error message.  Shows on popup to user with more details about what caused the error.
        /// This is an accumulated status message from all activities in the form sync.
        /// </summary>
        /// <returns>Error string (if there is one), otherwise String.Empty.</returns>
        public string GetDetailedErrorMessage()
        {
            // Lines are accumulated with AppendLine and the trailing newline is trimmed at the
            // end, so callers get no blank last line.
            StringBuilder sb = new StringBuilder();

            // Handle lost connectivity - these have a detailed message
            if (ConnectionErrorOccurred)
            {
                sb.AppendLine(GetDetailedConnectionError(ConnectionStatus));
            }
            else
            {
                // Handle errors returned from the server
                if (LastWebException != null)
                {
                    // A web exception with no response means the server was never reached, so it
                    // is reported as a connection failure rather than an HTTP error.
                    if (LastWebException.Response == null)
                        sb.Append(GetCannotConnectToServerError());
                    else
                    {
                        var httpStatusCode = DataExchange.DataExchange.GetStatusCodeFromWebException(LastWebException);
                        var statusCode = (int)httpStatusCode;
                        // An OK status on a web exception means the server answered but reported a
                        // failure in its content.
                        if (httpStatusCode == HttpStatusCode.OK)
                            sb.AppendLine(TerraFlexStrings.ServerReturnedAnError);
                        else if (statusCode == 403)
                            sb.AppendLine(TerraFlexStrings.ServerErrorSubscriptionInvalid);
                        else if (statusCode >= 500 && statusCode <= 599)
                            sb.AppendLine(TerraFlexStrings.ServerOfflineForMaintenance);
                        else
                            sb.AppendLine(TerraFlexStrings.ServerErrorWithHttpCodeFormat(statusCode));
                    }
                }

                // Not an error, but seems like the place to report this
                if (LostEntityCount > 0)
                {
                    string lostMsg = LostEntityCount == 1
                        ? TerraFlexStrings.FormLostProjectOrTemplateDeleted
                        : TerraFlexStrings.FormsLostProjectOrTemplateDeletedFormat(LostEntityCount);
                    sb.AppendLine(lostMsg);
                }

                if (MissingImageCount > 0)
                {
                    string missingMsg = MissingImageCount == 1
                        ? TerraFlexStrings.PhotoFileNotSentMissingFromDevice
                        : TerraFlexStrings.PhotoFilesNotSentMissingFromDeviceFormat(MissingImageCount);
                    sb.AppendLine(missingMsg);
                }

                if (ImageStoreError)
                {
                    sb.AppendLine(TerraFlexStrings.SomeImagesCouldNotBeSent);
                }
            }

            // Unsent forms are reported even when a connection error occurred, separated from
            // earlier messages by a blank line.
            if (UnsentEntityCount > 0)
            {
                if (sb.Length > 0)
                    sb.AppendLine();

                string waitingMsg = UnsentEntityCount == 1
                    ? TerraFlexStrings.FormWaitingToBeSent
                    : TerraFlexStrings.FormsWaitingToBeSentFormat(UnsentEntityCount);
                sb.AppendLine(waitingMsg);
            }

            // For example, "A\r\n\r\nB\r\n" becomes "A\r\n\r\nB".
            return sb.ToString().TrimEnd('\r', '\n');
        }

        #region PRIVATE MEMBERS
        private string GetShortConnectionError()
        {
            return GetShortConnectionError(ConnectionStatus);
        }
        #endregion // PRIVATE MEMBERS
    }

    /// <summary>
    /// Store the result information from an existing SyncState object
    /// </summary>
    public class SyncResult
    {
        #region PUBLIC PROPERTIES
        public bool ManualSync { get; set; }
        public bool InitialProjectDownload { get; set; }
        public bool CurrentProjectUpdated { get; set; }
        public bool SystemSettingsUpdated { get; set; }
        public bool MapCachesUpdated { get; set; }
        public SyncErrorInfo ErrorInfo { get; private set; }
        #endregion // PUBLIC PROPERTIES

        #region CONSTRUCTORS
        /// <summary>
        /// ErrorInfo is shared with the sync state rather than copied.
        /// </summary>
        public SyncResult(SyncState syncState)
        {
            ManualSync = syncState.ManualSync;
            InitialProjectDownload = syncState.InitialProjectDownload;
            CurrentProjectUpdated = syncState.CurrentProjectUpdated;
            SystemSettingsUpdated = syncState.SystemSettingsUpdated;
            MapCachesUpdated = syncState.MapCachesUpdated;
            ErrorInfo = syncState.ErrorInfo;
        }
        #endregion // CONSTRUCTORS
    }

    /// <summary>
    /// Object to provide a combination of sync status and text to display, for ease of displaying a sync progress.
    /// </summary>
    public class SyncStatus
    {
        #region PUBLIC PROPERTIES
        /// <summary>
        /// The status
        /// </summary>
        public SyncStatusValue Status { get; set; }

        /// <summary>
        /// The text to show in the activity history box.
        /// </summary>
        public string StatusText { get; set; }

        /// <summary>
        /// Contains a detailed error message if <see cref="Status"/> is an error status.
        /// Empty string if not an error.
        /// </summary>
        public string DetailedErrorMessage { get; set; }

        /// <summary>
        /// Indicates if this data sync was a manual operation
        /// </summary>
        public bool ManualSync { get; set; }

        /// <summary>
        /// Returns <c>true</c> if the current status is <see cref="SyncStatusValue.Active" />.
        /// </summary>
        public bool SyncIsActive
        {
            get { return Status == SyncStatusValue.Active; }
        }

        /// <summary>
        /// Returns <c>true</c> if the current status is <see cref="SyncStatusValue.ConnectionError" /> or <see cref="SyncStatusValue.NonConnectionError" />.
        /// </summary>
        public bool SyncErrorOccurred
        {
            get { return Status == SyncStatusValue.ConnectionError || Status == SyncStatusValue.NonConnectionError; }
        }
        #endregion // PUBLIC PROPERTIES

        #region CONSTRUCTORS
        /// <summary>
        /// Defaults to Idle with empty texts so consumers never see null strings.
        /// </summary>
        public SyncStatus()
            : this(SyncStatusValue.Idle, string.Empty, string.Empty, false)
        {
        }

        public SyncStatus(SyncStatusValue syncStatus, string syncStatusText, string detailedErrorMessage, bool manualSync)
        {
            Status = syncStatus;
            StatusText = syncStatusText;
            DetailedErrorMessage = detailedErrorMessage;
            ManualSync = manualSync;
        }
        #endregion // CONSTRUCTORS
    }
}
