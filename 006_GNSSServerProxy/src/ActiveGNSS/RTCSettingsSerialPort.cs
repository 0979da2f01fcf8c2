/*
 * Serial line settings. The default constructor gives COM1 at 9600 baud, 8 data bits, 1 stop bit
 * and no parity, and Clone returns an independent copy.
 */
using System;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Type representing RTC settings serial port structure
    /// </summary>
    public class RTCSettingsSerialPort
    {
        public RTCSettingsSerialPort()
        {
            SerialPort = "COM1";
            BaudRate = 9600;
            DataBits = 8;
            StopBits = 1;
            Parity = ParityType.ParityType_None;
        }

        // Internal
        private RTCSettingsSerialPort(string serialport, int baudRate, int dataBits, int stopBits, ParityType parity)
        {
            SerialPort = serialport;
            BaudRate = baudRate;
            DataBits = dataBits;
            StopBits = stopBits;
            Parity = parity;
        }

        public string SerialPort { get; set; }

        public int BaudRate { get; set; }

        public int DataBits { get; set; }

        public int StopBits { get; set; }

        public ParityType Parity { get; set; }


        /// <summary>
        /// Copies through the private constructor; every property is a string, int or enum, so the
        /// copy shares nothing mutable with the source. A new property must be added to that
        /// constructor and to this call, or it won't be copied.
        /// </summary>
        public RTCSettingsSerialPort Clone()
        {
            return new RTCSettingsSerialPort(this.SerialPort, this.BaudRate, this.DataBits, this.StopBits, this.Parity);
        }


    }
}
