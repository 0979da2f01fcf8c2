/*
 * Identifies receiver ports in numbered groups: Port1 to Port4 are 1 to 4, Bluetooth ports 10 to
 * 12, and the radio port 20.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum ReceiverPortType
    {
        ReceiverPortType_None = 0,
        ReceiverPortType_Port1,
        ReceiverPortType_Port2,
        ReceiverPortType_Port3,
        ReceiverPortType_Port4,
        /// <summary>
        /// Each explicit value restarts the count, so BluetoothPort2 and BluetoothPort3 become 11
        /// and 12.
        /// </summary>
        ReceiverPortType_BluetoothPort1 = 10,
        ReceiverPortType_BluetoothPort2,
        ReceiverPortType_BluetoothPort3,
        ReceiverPortType_RadioPort = 20

    }
}
