/*
 * Pairs a connection status and a device status in one object so both can be passed together. The
 * class is partial, so other members may be declared elsewhere.
 */
using GNSSServerProxy.ActiveGNSS;

namespace GNSSServerProxy
{
    #region DeviceStatusWrapper

    public partial class DeviceStatusWrapper
    {
        public DeviceStatusWrapper()
            : base()
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, then assigns the two references as given; null
        /// is accepted.
        /// </summary>
        public DeviceStatusWrapper(ConnectionStatus connectionStatus, DeviceStatus deviceStatus)
            : this()
        {
            this.ConnectionStatus = connectionStatus;
            this.DeviceStatus = deviceStatus;
        }

        public ConnectionStatus ConnectionStatus { get; set; }

        public DeviceStatus DeviceStatus { get; set; }
    }

    # endregion
}
