namespace GNSSServerProxy
{
    /// <summary>
    /// A settings change pushed by the server: ReceiverSettingsChange or RealtimeSettingsChange.
    /// </summary>
    public interface ISettingsChange
    {
    }
}
