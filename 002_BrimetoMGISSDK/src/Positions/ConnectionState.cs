namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// The state of the connection between a position source and its receiver.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        Connecting,
        Synchronizing,
        Connected,
        Disconnecting,
        ConnectionFailed,
        ConnectionLost,
        Failed,
        TransitioningFromDisconnectedToConnected,
    }
}
