namespace Brimeto.BRANELOR.PuckApp.Core.Common.Connectivity.State
{
    using GalneNix.CoralReef;
    using GalneNix.CoralReef.DeviceCatalog;
    using GalneNix.Oyster.GNSS;

    /// <summary>
    /// interface to be implemented by states in the state machine for interacting with the ReceiverWorkflowManager
    /// </summary>
    public abstract class ReceiverWorkflowManagerStateBase
    {
        /// <summary>
        /// control access to the context
        /// </summary>
        public IReceiverWorkflowManagerContext Context { get; set; }

        /// <summary>
        /// Event handler used when the receiver is connected
        /// </summary>
        /// <param name="target">the device being connected</param>
        internal virtual bool OnEstablishControl(ISupportedDevice target)
        {
            Log.Instance<ReceiverWorkflowManagerStateBase>(this).WarnFormat("Ignoring establish control for: {0}", target);

            return false;
        }

        /// <summary>
        /// Relinquish control an existing receiver
        /// </summary>
        internal virtual void OnRelinquishControl()
        {
            Log.Instance<ReceiverWorkflowManagerStateBase>(this).WarnFormat("Ignoring relinquish control request");
        }

        /// <summary>
        /// event handler used when GNSS engine times out
        /// </summary>
        internal virtual void OnGNSSEngineTimeoutOccurred()
        {
            Log.Instance<ReceiverWorkflowManagerStateBase>(this).Warn("Ignoring OnGNSSEngineTimoutOccurred");
        }

        /// <summary>
        /// event called when the GNSS engine is disconnected
        /// </summary>
        internal virtual void OnGNSSEngineDisconnected()
        {
            Log.Instance<ReceiverWorkflowManagerStateBase>(this).Warn("Ignoring OnGNSSEngineDisconnected");
        }

        /// <summary>
        /// event called when the GNSS Engine fails to connect
        /// </summary>
        internal virtual void OnGNSSEngineConnectFailed()
        {
            Log.Instance<ReceiverWorkflowManagerStateBase>(this).Warn("Ignoring OnGNSSEngineConnectFailed");
        }

        /// <summary>
        ///  event called when the GNSS Engine is connected
        /// </summary>
        /// <param name="info">info about the GNSS engine</param>
        /// <param name="capabilities">capability set of the engine</param>
        internal virtual void OnGNSSEngineConnected(IReceiverInfo info, IReceiverCapabilities capabilities)
        {
            Log.Instance<ReceiverWorkflowManagerStateBase>(this)
                .WarnFormat("Ignoring OnGNSSEngineConnected for info: {0}, capabilities: {1}", info, capabilities);
        }
    }
}
