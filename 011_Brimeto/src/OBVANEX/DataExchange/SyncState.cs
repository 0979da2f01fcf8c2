using Brimeto.OBVANEX.FieldApp.Common;

namespace Brimeto.OBVANEX.DataExchange
{
    /// <summary>
    /// What one sync pass did, filled in as it runs; SyncResult hands it to the app.
    /// </summary>
    public class SyncState
    {
        public SyncState(bool manualSync)
        {
            ManualSync = manualSync;
            ErrorInfo = new SyncErrorInfo();
        }

        public bool ManualSync { get; set; }

        public bool InitialProjectDownload { get; set; }

        public bool CurrentProjectUpdated { get; set; }

        public bool SystemSettingsUpdated { get; set; }

        public bool MapCachesUpdated { get; set; }

        public SyncErrorInfo ErrorInfo { get; private set; }
    }
}
