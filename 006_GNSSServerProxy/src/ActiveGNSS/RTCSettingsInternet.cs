namespace GNSSServerProxy.ActiveGNSS
{
    public class RTCSettingsInternet
    {
        public RTCSettingsInternet()
        {
            this.URL = null;
            this.Port = 80;
            this.ServerType = InternetSourceType.InternetSourceType_Direct;
            this.ServerDetails = null;
            this.UserID = null;
            this.Password = null;
        }

        public RTCSettingsInternet(string url, int port, InternetSourceType serverType, string serverDetails, string userID, string password)
        {
            this.URL = url;
            this.Port = port;
            this.ServerType = serverType;
            this.ServerDetails = serverDetails;
            this.UserID = userID;
            this.Password = password;
        }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        public string URL { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the type of the server.
        /// </summary>
        public InternetSourceType ServerType { get; set; }

        /// <summary>
        /// Gets or sets the server details.
        /// </summary>
        public string ServerDetails { get; set; }

        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        public string UserID { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        public RTCSettingsInternet Clone()
        {
            return new RTCSettingsInternet(this.URL, this.Port, this.ServerType, this.ServerDetails, this.UserID, this.Password);
        }

    }
}
