namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// The internet correction server: address, port, server type, the source-table entry of the
    /// mount point, and the sign-in the user enters when the server asks for one.
    /// </summary>
    public class ExternalInternetConfiguration
    {
        public string Url { get; set; }
        public int Port { get; set; }
        public RtcInternetServerType ServerType { get; set; }
        public string ServerDetails { get; set; }
        public bool NtripCredentialsNeeded { get; set; }
        public string UserID { get; set; }
        public string Password { get; set; }
    }
}
