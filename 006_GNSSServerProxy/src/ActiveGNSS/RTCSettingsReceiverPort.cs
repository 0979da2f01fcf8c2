/*
 * Holds the serial-port settings used to receive corrections: port, baud rate, data bits, stop
 * bits, parity and protocol. A new instance defaults to port 1 at 9600 baud, 8 data bits, 1 stop
 * bit, no parity and RTCM, and Clone copies all six values.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public class RTCSettingsReceiverPort
    {
        public RTCSettingsReceiverPort()
        {
            this.ReceiverPort = ReceiverPortType.ReceiverPortType_Port1;
            this.BaudRate = 9600;
            this.DataBits = 8;
            this.StopBits = 1;
            this.Parity = ParityType.ParityType_None;
            this.Protocol = RTCProtocolType.RTCProtocolType_RTCM;
        }

        /// <summary>
        /// Private, so only Clone can set all six values at once. It does not chain to the public
        /// constructor.
        /// </summary>
        private RTCSettingsReceiverPort(ReceiverPortType receiverPort, int baudRate, int dataBits, int stopBits, ParityType parity, RTCProtocolType protocol)
        {
            this.ReceiverPort = receiverPort;
            this.BaudRate = baudRate;
            this.DataBits = dataBits;
            this.StopBits = stopBits;
            this.Parity = parity;
            this.Protocol = protocol;
        }

        public ReceiverPortType ReceiverPort { get; set; }

        public int BaudRate { get; set; }

        public int DataBits { get; set; }

        public int StopBits { get; set; }

        public ParityType Parity { get; set; }

        public RTCProtocolType Protocol { get; set; }

        /// <summary>
        /// Every field is a value type, so the copy shares nothing with the original. Extend this
        /// call and the private constructor together when adding a property.
        /// </summary>
        public RTCSettingsReceiverPort Clone()
        {
            return new RTCSettingsReceiverPort(this.ReceiverPort, this.BaudRate, this.DataBits, this.StopBits, this.Parity, this.Protocol);
        }
    }
}
