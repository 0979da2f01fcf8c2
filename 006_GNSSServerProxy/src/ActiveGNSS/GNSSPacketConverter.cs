using System;
using System.IO;

using GNSSServerProxy.Operations;

namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Helper class to convert packet of data to respective objects and vice versa.
    /// </summary>
    public static class GNSSPacketConverter
    {
        /// <summary>
        /// Converts AuthorizationOperationResponse to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="AuthorizationOperationResponse"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(AuthorizationOperationResponse dataObject)
        {
            // Null input returns null without logging. Exceptions during encoding are logged and
            // also give null, so callers must check for null before sending.
            if (dataObject == null) return null;
            byte[] packet = null;

            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write result
                    PacketFrame.Write(mStream, BitConverter.GetBytes(dataObject.Result));

                    // write error message
                    PacketFrame.Write(mStream, dataObject.ErrorMessage);

                    packet = PacketFrame.CreatePacket(PacketID.AuthorizationOperationResponse, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts ReceiverOperationResponse to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="ReceiverOperationResponse"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(ReceiverOperationResponse dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;

            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write operation type
                    PacketFrame.Write(mStream, (byte)dataObject.OperationType);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.ReceiverOperationResponse, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts DebugOperationResponse to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="DebugOperationResponse"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(DebugOperationResponse dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;

            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write operation type
                    PacketFrame.Write(mStream, (byte)dataObject.Type);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.DebugOperationResponse, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts LoggingOperationResponse to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="LoggingOperationResponse"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(LoggingOperationResponse dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;

            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write operation type
                    PacketFrame.Write(mStream, (byte)dataObject.Type);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.LoggingOperationResponse, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts LoggingStatus to a packet data.
        /// </summary>
        /// <param name="loggingStatus">LoggingStatus parameter.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(LoggingStatusType loggingStatus)
        {
            // There is no null check here because the argument is an enum value. An out-of-range
            // value is still written as its low byte.
            byte[] packet = null;

            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write the status
                    PacketFrame.Write(mStream, (byte)loggingStatus);
                    // The body is a single status byte, which ToLoggingStatus reads back at offset
                    // 2.
                    packet = PacketFrame.CreatePacket(PacketID.LoggingStatus, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts RTKRadioFrequencyListWrapper to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="RTKRadioFrequencyListWrapper"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(RTKRadioFrequencyListWrapper dataObject)
        {
            if (dataObject == null)
                return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write number of frequencies
                    PacketFrame.Write(mStream, (byte)dataObject.Frequencies.Length);
                    // write frequencies
                    for (int index = 0; index < dataObject.Frequencies.Length; index++)
                        PacketFrame.Write(mStream, BitConverter.GetBytes((double)dataObject.Frequencies.GetValue(index)));
                    packet = PacketFrame.CreatePacket(PacketID.RTCRTKRadioFrequencyList, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        // ReceiverSettings
        /// <summary>
        /// Converts ReceiverSettings to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="ReceiverSettings"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(ReceiverSettings dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write receiver settings
                    ToPacket(mStream, dataObject);
                    // The body comes from the stream overload, so the packet layout is the same as
                    // the ReceiverSettings block embedded in a settings change.
                    packet = PacketFrame.CreatePacket(PacketID.ReceiverSettings, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }



        // RealtimeSettings
        /// <summary>
        /// Converts RealtimeSettings to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="RealtimeSettings"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(RealtimeSettings dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write realtime objects
                    ToPacket(mStream, dataObject);
                    // The body comes from the stream overload: a mask first, then the present
                    // sections. ToRealtimeSettings parses the same layout.
                    packet = PacketFrame.CreatePacket(PacketID.RealtimeSettings, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }


        // ***SUBCONVERSIONS***
        // ReceiverSettings
        /// <summary>
        /// Converts ReceiverSettings object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The ReceiverSettings object to convert</param>
        public static void ToPacket(Stream stream, ReceiverSettings dataObject)
        {
            // A null stream or object writes nothing. Inside a composite payload, the reader must
            // then not expect this block.
            if (stream == null || dataObject == null) return;
            // The two doubles come first and the string last. ToReceiverSettings(byte[], ref int)
            // reads them in this order.
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.MinimumElevationAngleMask));
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.MinimumSNRMask));
            PacketFrame.Write(stream, dataObject.ConnectionName);
        }
        /// <summary>
        /// Converts RealtimeSettings object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RealtimeSettings object to convert</param>
        public static void ToPacket(Stream stream, RealtimeSettings dataObject)
        {
            // A null object writes nothing, not even the mask, which leaves a payload the realtime
            // reader cannot parse.
            if (stream == null || dataObject == null) return;

            // The RTC bit is always set, because the RTC block is always written below, even when
            // RTCSettings is null. The other bits are set only for sections that are present, so
            // the reader knows which optional blocks follow.
            RealtimeSettingsMask rtMask = RealtimeSettingsMask.RealtimeSettingsMask_RTC;
            if (dataObject.ExternalSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_External;
            if (dataObject.ReceiverPortSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_ReceiverPort;
            if (dataObject.SerialPortSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_SerialPort;
            if (dataObject.DirectDialSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_DirectDial;
            if (dataObject.InternetSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_Internet;
            if (dataObject.OmniSTARSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_OmniSTAR;
            if (dataObject.SBASSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_SBAS;
            if (dataObject.RTKRadioSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_RTKRadio;
            if (dataObject.ITRFEpochSettings != null)
                rtMask |= RealtimeSettingsMask.RealtimeSettingsMask_ITRFEpoch;
            // The mask goes first as two bytes, so the reader can decide which blocks to parse
            // before it reaches them. For example, External plus SBAS gives 0x0001 | 0x0002 |
            // 0x0080 = 0x0083.
            PacketFrame.Write(stream, BitConverter.GetBytes((ushort)rtMask));

            // The write order must match the read order in ToRealtimeSettings(byte[], ref int).
            // Each block has no tag of its own, so the reader finds each one only by its position
            // and the mask bits. Null sections write nothing, which matches their cleared mask
            // bits.
            ToPacket(stream, dataObject.RTCSettings);
            ToPacket(stream, dataObject.ExternalSettings);
            ToPacket(stream, dataObject.ReceiverPortSettings);
            ToPacket(stream, dataObject.SerialPortSettings);
            ToPacket(stream, dataObject.DirectDialSettings);
            ToPacket(stream, dataObject.InternetSettings);
            ToPacket(stream, dataObject.OmniSTARSettings);
            ToPacket(stream, dataObject.SBASSettings);
            ToPacket(stream, dataObject.RTKRadioSettings);
            ToPacket(stream, dataObject.ITRFEpochSettings);
        }


        /// <summary>
        /// Converts RTCSettings object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettings object to convert</param>
        public static void ToPacket(Stream stream, RTCSettings dataObject)
        {
            // A null RTCSettings writes nothing, even though the mask still claims an RTC block.
            // The reader then takes the next block's bytes as RTC fields.
            if (stream == null || dataObject == null) return;
            // The enum values are narrowed to one byte each, so only members numbered 0 to 255
            // survive the round trip.
            PacketFrame.Write(stream, (byte)dataObject.Source);
            PacketFrame.Write(stream, (byte)dataObject.BackupSource);
            PacketFrame.Write(stream, (byte)dataObject.RTCAgeLimit);
        }

        /// <summary>
        /// Converts RTCSettingsExternal object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsExternal object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsExternal dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, (byte)dataObject.SourceBase);
            // StationID is cast to short, so it travels as two bytes. Values outside -32768 to
            // 32767 wrap; for example, 40000 is read back as -25536.
            PacketFrame.Write(stream, BitConverter.GetBytes((short)dataObject.StationID));
        }

        /// <summary>
        /// Converts RTCSettingsReceiverPort object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsReceiverPort object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsReceiverPort dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, (byte)dataObject.ReceiverPort);
            PacketFrame.Write(stream, (byte)dataObject.Protocol);
            // BaudRate is written with BitConverter in the platform's byte order. The reader's
            // GetInt32 must use the same order.
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.BaudRate));
            PacketFrame.Write(stream, (byte)dataObject.DataBits);
            PacketFrame.Write(stream, (byte)dataObject.StopBits);
            PacketFrame.Write(stream, (byte)dataObject.Parity);
        }

        /// <summary>
        /// Converts RTCSettingsSerialPort object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsSerialPort object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsSerialPort dataObject)
        {
            if (stream == null || dataObject == null) return;
            // The serial port name is written first as a string, so its length determines where
            // the baud rate starts on the read side.
            PacketFrame.Write(stream, dataObject.SerialPort);
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.BaudRate));
            PacketFrame.Write(stream, (byte)dataObject.DataBits);
            PacketFrame.Write(stream, (byte)dataObject.StopBits);
            PacketFrame.Write(stream, (byte)dataObject.Parity);
        }

        /// <summary>
        /// Converts RTCSettingsDirectDial object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsDirectDial object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsDirectDial dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, dataObject.ModemID);
            PacketFrame.Write(stream, dataObject.PhoneNumber);
        }

        /// <summary>
        /// Converts RTCSettingsInternet object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsInternet object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsInternet dataObject)
        {
            if (stream == null || dataObject == null) return;
            // The order is URL, port, server details, server type, user ID, password.
            // ToRTCSettingsInternet reads in exactly this order and must stay in step with it.
            PacketFrame.Write(stream, dataObject.URL);
            // The port travels as an unsigned two-byte value, so only 0 to 65535 round-trip. A
            // larger value wraps; for example, 65536 becomes 0.
            PacketFrame.Write(stream, BitConverter.GetBytes((ushort)dataObject.Port));
            PacketFrame.Write(stream, dataObject.ServerDetails);
            PacketFrame.Write(stream, (byte)dataObject.ServerType);
            PacketFrame.Write(stream, dataObject.UserID);
            PacketFrame.Write(stream, dataObject.Password);
        }

        /// <summary>
        /// Converts RTCSettingsOmniSTAR object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsOmniSTAR object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsOmniSTAR dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.ServiceType));
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.Frequency));
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.DataRate));
        }

        /// <summary>
        /// Converts RTCSettingsSBAS object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsSBAS object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsSBAS dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.AllowTestMode));
        }


        /// <summary>
        /// Converts RTCSettingsRTKRadio object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsRTKRadio object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsRTKRadio dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.RTKFlags));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.RTKMode));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.RTKApplication));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.INSMode));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)dataObject.StationID));
            PacketFrame.Write(stream, BitConverter.GetBytes(dataObject.EnableRTKRadio));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.RTKRadioChannelID));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.RTKRadioBaseMode));
        }

        /// <summary>
        /// Converts RTCSettingsITRFEpoch object to packet data to the provided stream object. This can be used in collection to create a complex datapacket
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="dataObject">The RTCSettingsITRFEpoch object to convert</param>
        public static void ToPacket(Stream stream, RTCSettingsITRFEpoch dataObject)
        {
            if (stream == null || dataObject == null) return;
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.FrameFlag));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)dataObject.Epoch));
            PacketFrame.Write(stream, BitConverter.GetBytes((short)(byte)dataObject.TectonicPlate));
            PacketFrame.Write(stream, BitConverter.GetBytes((ushort)dataObject.ApplyFlag));
        }

        /// <summary>
        /// Converts ReceiverSettingsChange to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="ReceiverSettingsChange"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(ReceiverSettingsChange dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write type
                    PacketFrame.Write(mStream, (byte)SettingsChangeID.ReceiverSettings);

                    // write flags
                    PacketFrame.Write(mStream, (byte)dataObject.ChangeReasonFlags);
                    // write error string
                    PacketFrame.Write(mStream, dataObject.ErrorString);

                    // write settings
                    ToPacket(mStream, dataObject.Settings);

                    packet = PacketFrame.CreatePacket(PacketID.SettingsChange, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts RealtimeSettingsChange to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="RealtimeSettingsChange"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(RealtimeSettingsChange dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                byte[] packetData = null;
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write type
                    PacketFrame.Write(mStream, (byte)SettingsChangeID.RealtimeSettings);

                    // write flags
                    PacketFrame.Write(mStream, (byte)dataObject.ChangeReasonFlags);
                    // write error string
                    PacketFrame.Write(mStream, dataObject.ErrorString);

                    // write settings
                    ToPacket(mStream, dataObject.Settings);

                    packetData = mStream.ToArray();
                }
                // The packet is built outside the using block from the copied bytes. On success
                // this return is taken and the trailing return of packet is not reached.
                return PacketFrame.CreatePacket(PacketID.SettingsChange, packetData);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a packet to AuthorizationOperationResponse data.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="AuthorizationOperationResponse"/> data.</returns>
        public static AuthorizationOperationResponse ToAuthorizationOperationResponse(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            AuthorizationOperationResponse authOpsData = new AuthorizationOperationResponse();
            try
            {
                // Every reader starts at offset 2 and skips the first two bytes of the packet. The
                // payload written by CreatePacket is expected to begin there.
                int frameIndex = 2;
                // The fields are read in the order written by
                // ToPacket(AuthorizationOperationResponse). Any failure discards the object and
                // returns null.
                authOpsData.Result = PacketFrame.GetBool(data, ref frameIndex);
                authOpsData.ErrorMessage = PacketFrame.GetString(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                authOpsData = null;
                Logger.Instance.LogFatal(exc);
            }
            return authOpsData;
        }

        /// <summary>
        /// Converts a packet to ReceiverOperationResponse data.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="ReceiverOperationResponse"/> data.</returns>
        public static ReceiverOperationResponse ToReceiverOperationResponse(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            ReceiverOperationResponse receiverOpsData = new ReceiverOperationResponse();
            try
            {
                int frameIndex = 2;
                // The byte is cast to the enum without a range check, so unknown values pass
                // through as undefined enum values.
                receiverOpsData.OperationType = (ReceiverOperation.OperationType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                receiverOpsData = null;
                Logger.Instance.LogFatal(exc);
            }
            return receiverOpsData;
        }

        /// <summary>
        /// Converts a packet to DebugOperationResponse data.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="DebugOperationResponse"/> data.</returns>
        public static DebugOperationResponse ToDebugOperationResponse(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            DebugOperationResponse debugOpsData = new DebugOperationResponse();
            try
            {
                int frameIndex = 2;
                debugOpsData.Type = (DebugOperationResponse.OperationType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                debugOpsData = null;
                Logger.Instance.LogFatal(exc);
            }
            return debugOpsData;
        }

        /// <summary>
        /// Converts a packet to LoggingOperationResponse data.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="LoggingOperationResponse"/> data.</returns>
        public static LoggingOperationResponse ToLoggingOperationResponse(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            LoggingOperationResponse loggingOpsData = new LoggingOperationResponse();
            try
            {
                int frameIndex = 2;
                loggingOpsData.Type = (LoggingOperationResponse.OperationType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                loggingOpsData = null;
                Logger.Instance.LogFatal(exc);
            }
            return loggingOpsData;
        }

        /// <summary>
        /// Converts a packet to LoggingStatus data.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns>LoggingStatus data.</returns>
        public static LoggingStatusType ToLoggingStatus(byte[] data)
        {
            // Stopped is returned both for an empty packet and for a parse failure. Callers
            // therefore cannot tell a real Stopped status from missing data.
            LoggingStatusType status = LoggingStatusType.LoggingStatusType_Stopped;
            if (data == null || data.Length == 0) return status;

            try
            {
                int frameIndex = 2;
                status = (LoggingStatusType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return status;
        }

        /// <summary>
        /// Converts a packet to ReceiverCapabilities.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="ReceiverCapabilities"/> data.</returns>
        public static ReceiverCapabilities ToReceiverCapabilities(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            ReceiverCapabilities recCapabilities = new ReceiverCapabilities();
            try
            {
                int frameIndex = 2;
                // The order must match the sender exactly: five strings, then flags and byte
                // fields. No field tags are sent, so a missing or extra field shifts everything
                // after it.
                recCapabilities.ReceiverIdentification = PacketFrame.GetString(data, ref frameIndex);
                recCapabilities.ReceiverManufacturer = PacketFrame.GetString(data, ref frameIndex);
                recCapabilities.ReceiverChipset = PacketFrame.GetString(data, ref frameIndex);
                recCapabilities.ReceiverSerialNumber = PacketFrame.GetString(data, ref frameIndex);
                recCapabilities.ReceiverVersion = PacketFrame.GetString(data, ref frameIndex);
                recCapabilities.GNSSCapable = PacketFrame.GetBool(data, ref frameIndex);
                recCapabilities.L2Capable = PacketFrame.GetBool(data, ref frameIndex);
                recCapabilities.PowerLevelCapable = PacketFrame.GetBool(data, ref frameIndex);
                recCapabilities.DeviceProtocol = (DeviceProtocolType)PacketFrame.GetByte(data, ref frameIndex);
                recCapabilities.BluetoothCapable = PacketFrame.GetBool(data, ref frameIndex);
                recCapabilities.ConnectedPort = (ReceiverPortType)PacketFrame.GetByte(data, ref frameIndex);
                recCapabilities.ExternalPorts = PacketFrame.GetByte(data, ref frameIndex);
                recCapabilities.L1Channels = PacketFrame.GetByte(data, ref frameIndex);
                recCapabilities.L2Channels = PacketFrame.GetByte(data, ref frameIndex);
                recCapabilities.ExternalAntennaCapable = PacketFrame.GetBool(data, ref frameIndex);
                recCapabilities.HasInternalAntenna = PacketFrame.GetBool(data, ref frameIndex);
                // Any exception along the way discards the whole object and returns null, rather
                // than returning a partial result.
                recCapabilities.AccuracyLevel = (AccuracyLevel)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                recCapabilities = null;
                Logger.Instance.LogFatal(exc);
            }
            return recCapabilities;
        }

        /// <summary>
        /// Converts a packet to AntennaStatus.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="AntennaStatus"/> data.</returns>
        public static AntennaStatus ToFakeAntennaStatus(byte[] data)
        {
            // Disconnected is returned both for an empty packet and for a parse failure, so it
            // cannot be told apart from a reported Disconnected.
            AntennaStatus status = AntennaStatus.AntennaStatus_Disconnected;
            if (data == null || data.Length == 0) return status;

            try
            {
                int frameIndex = 2;
                status = (AntennaStatus)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return status;
        }

        /// <summary>
        /// Converts a packet to ErrorStatusWrapper.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="ErrorStatusWrapper"/> data.</returns>
        public static ErrorStatusWrapper ToFakeErrorStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            ErrorStatusWrapper errorStatus = new ErrorStatusWrapper();
            try
            {
                int frameIndex = 2;
                // The status byte comes before the string, which is the reverse of the
                // authorization response layout.
                errorStatus.ErrorStatus = (ErrorStatus)PacketFrame.GetByte(data, ref frameIndex);
                errorStatus.ErrorString = PacketFrame.GetString(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                errorStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return errorStatus;
        }
        /// <summary>
        /// Converts a packet to ReceiverStatus.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="ReceiverStatus"/> data.</returns>
        public static ReceiverStatus ToFakeReceiverStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            ReceiverStatus recStatus = new ReceiverStatus();
            try
            {
                int frameIndex = 2;
                // PowerLevelPercent is read as a double. It is not range-checked, so it can be any
                // double value.
                recStatus.PowerLevelPercent = PacketFrame.GetDouble(data, ref frameIndex);
                recStatus.ExternalAntenna = PacketFrame.GetBool(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                recStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return recStatus;
        }

        public static DeviceTime ToFakeDeviceTime(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            DeviceTime devTime = new DeviceTime();
            try
            {
                int frameIndex = 2;
                // The time of week is read as a double, followed by a 32-bit offset.
                devTime.TimeOfWeek = PacketFrame.GetDouble(data, ref frameIndex);
                devTime.UTCOffset = PacketFrame.GetInt32(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                devTime = null;
                Logger.Instance.LogFatal(exc);
            }
            return devTime;
        }

        /// <summary>
        /// Converts a packet to a fake DeviceStatusWrapper.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="DeviceStatusWrapper"/> data.</returns>
        public static DeviceStatusWrapper ToFakeDeviceStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            DeviceStatusWrapper recDevStatus = new DeviceStatusWrapper();
            try
            {
                int frameIndex = 2;
                // The connection status is read before the device status. Both are single bytes
                // cast to enums without range checks.
                recDevStatus.ConnectionStatus = (ConnectionStatus)PacketFrame.GetByte(data, ref frameIndex);
                recDevStatus.DeviceStatus = (DeviceStatus)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                recDevStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return recDevStatus;
        }

        /// <summary>
        /// Converts a packet to a fake Constellation object.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="Constellation"/> data.</returns>
        public static Constellation ToFakeConstellation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            Constellation constellation = new Constellation();
            try
            {
                int frameIndex = 2;
                // The four DOP values come first and are written into the DOPInfo instance that
                // the new Constellation already holds.
                constellation.DOPInfo.PDOP = PacketFrame.GetDouble(data, ref frameIndex);
                constellation.DOPInfo.HDOP = PacketFrame.GetDouble(data, ref frameIndex);
                constellation.DOPInfo.VDOP = PacketFrame.GetDouble(data, ref frameIndex);
                constellation.DOPInfo.TDOP = PacketFrame.GetDouble(data, ref frameIndex);

                // SatellitesUsed is a separate byte from the satellite count that follows. The two
                // are not checked against each other.
                constellation.SatellitesUsed = PacketFrame.GetByte(data, ref frameIndex);
                byte satelliteCount = PacketFrame.GetByte(data, ref frameIndex);
                SVDetails svDetails = null;
                int countSNRs = 0;
                // The loop count comes from one byte, so at most 255 satellites are read. A short
                // packet makes the read throw, and the whole constellation is then discarded as
                // null.
                for (int index = 0; index < satelliteCount; index++)
                {
                    svDetails = new SVDetails();
                    svDetails.SatelliteNumber = PacketFrame.GetByte(data, ref frameIndex);
                    svDetails.System = (SystemType)PacketFrame.GetByte(data, ref frameIndex);
                    svDetails.Elevation = PacketFrame.GetDouble(data, ref frameIndex);
                    svDetails.Azimuth = PacketFrame.GetDouble(data, ref frameIndex);
                    svDetails.IsTracked = PacketFrame.GetBool(data, ref frameIndex);
                    svDetails.IsUsed = PacketFrame.GetBool(data, ref frameIndex);
                    svDetails.IsDisabled = PacketFrame.GetBool(data, ref frameIndex);
                    svDetails.IsSBAS = PacketFrame.GetBool(data, ref frameIndex);
                    svDetails.IsHealthy = PacketFrame.GetBool(data, ref frameIndex);
                    svDetails.HasEphemeris = PacketFrame.GetBool(data, ref frameIndex);
                    svDetails.IODE = PacketFrame.GetInt32(data, ref frameIndex);
                    // Each satellite always carries exactly two SNR doubles. No per-satellite
                    // count is sent, so the sender must write exactly two.
                    countSNRs = 2;
                    svDetails.SNRs = Array.CreateInstance(typeof(double), countSNRs);
                    for (int snrsIndex = 0; snrsIndex < countSNRs; snrsIndex++)
                        svDetails.SNRs.SetValue(PacketFrame.GetDouble(data, ref frameIndex), snrsIndex);

                    // Entries are added in packet order, so the satellite order matches the
                    // sender's.
                    constellation.SatelliteDetails.Add(svDetails);
                    svDetails = null;
                }
            }
            catch (Exception exc)
            {
                constellation = null;
                Logger.Instance.LogFatal(exc);
            }
            return constellation;
        }

        /// <summary>
        /// Converts a packet to a fake PositionVelocity.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="PositionVelocity"/> data.</returns>
        public static PositionVelocity ToFakePosition(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            PositionVelocity posVelocity = new PositionVelocity();
            try
            {
                int frameIndex = 2;
                posVelocity.CorrectionSourceType = (CorrectionSourceType)PacketFrame.GetByte(data, ref frameIndex);
                posVelocity.CorrectionType = (CorrectionType)PacketFrame.GetByte(data, ref frameIndex);
                posVelocity.FrequencyAlgorithm = (FrequencyAlgorithmType)PacketFrame.GetByte(data, ref frameIndex);
                // FrequencyMask is a 32-bit value sitting between single-byte fields, so the
                // offset of every later field depends on its width.
                posVelocity.FrequencyMask = PacketFrame.GetInt32(data, ref frameIndex);
                posVelocity.OccupationType = (OccupationType)PacketFrame.GetByte(data, ref frameIndex);
                // The position and velocity blocks each start with a validity flag. Their values
                // are still read when the flag is false.
                posVelocity.Position.IsValid = PacketFrame.GetBool(data, ref frameIndex);
                posVelocity.Position.Latitude = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Position.Longitude = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Position.Altitude = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.InUseSVCount = PacketFrame.GetByte(data, ref frameIndex);
                posVelocity.CEA.Horizontal = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.CEA.Vertical = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.PPA.Horizontal = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.PPA.Vertical = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.SolutionTimeType = (SolutionTimeType)PacketFrame.GetByte(data, ref frameIndex);
                posVelocity.TimeOfPosition = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Velocity.IsValid = PacketFrame.GetBool(data, ref frameIndex);
                posVelocity.Velocity.North = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Velocity.East = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Velocity.Up = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Velocity.Heading = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Velocity.HeadingIsLocked = PacketFrame.GetBool(data, ref frameIndex);
                posVelocity.Velocity.UnlockedHeading = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.Velocity.VelocityMS = PacketFrame.GetDouble(data, ref frameIndex);
                posVelocity.EngineType = (EngineType)PacketFrame.GetByte(data, ref frameIndex);
                posVelocity.RTXPositionType = (RTXType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                posVelocity = null;
                Logger.Instance.LogFatal(exc);
            }
            return posVelocity;
        }

        // RTCCapabilities
        /// <summary>
        /// Converts a packet to a fake RTCCapabilities.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCCapabilities"/> data.</returns>
        public static RTCCapabilities ToFakeRTCCapabilites(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCCapabilities rtcCapabilities = new RTCCapabilities();
            try
            {
                int frameIndex = 2;
                // Eight flags are read in a fixed order and must match the sender's order.
                rtcCapabilities.ExternalCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.RTKRadioCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.OmniSTARCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.RTCAgeSettingCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.RTKCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.SBASCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.SBASZoneCapable = PacketFrame.GetBool(data, ref frameIndex);
                rtcCapabilities.RTXCapable = PacketFrame.GetBool(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtcCapabilities = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtcCapabilities;
        }
        /// <summary>
        /// Converts a packet to a fake RTCCorrectionCollection and RTCCorrectionEntry.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCCorrectionCollection"/> data.</returns>
        public static RTCCorrectionCollection ToFakeRTCCorrectionCollection(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCCorrectionCollection corrColl = new RTCCorrectionCollection();
            try
            {
                int frameIndex = 2;
                // Two counts and a percentage are read, then the entry count. The entry count is
                // separate and is not checked against the others.
                corrColl.InUseCount = PacketFrame.GetByte(data, ref frameIndex);
                corrColl.CorrectedInUseCount = PacketFrame.GetByte(data, ref frameIndex);
                corrColl.PercentageCorrected = PacketFrame.GetDouble(data, ref frameIndex);

                // The entry count is one byte, so at most 255 entries are read.
                int corrCount = PacketFrame.GetByte(data, ref frameIndex);
                RTCCorrectionEntry corrEntry = null;
                for (int index = 0; index < corrCount; index++)
                {
                    corrEntry = new RTCCorrectionEntry();
                    corrEntry.SatelliteNumber = PacketFrame.GetByte(data, ref frameIndex);
                    corrEntry.PseudoRangeCorrection = PacketFrame.GetDouble(data, ref frameIndex);
                    corrEntry.CorrectionAge = PacketFrame.GetDouble(data, ref frameIndex);
                    // The entries keep their packet order.
                    corrColl.Add(corrEntry);
                    corrEntry = null;
                }
            }
            catch (Exception exc)
            {
                corrColl = null;
                Logger.Instance.LogFatal(exc);
            }
            return corrColl;
        }
        /// <summary>
        /// Converts a packet to a fake RTCStatus.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatus"/> data.</returns>
        public static RTCStatus ToFakeRTCStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatus rtcStatus = new RTCStatus();
            try
            {
                int frameIndex = 2;
                rtcStatus.Source = (RTCSourceType)PacketFrame.GetByte(data, ref frameIndex);
                // RTCAge is read as a double and StationID as a 32-bit value here. That differs
                // from the two-byte StationID in the settings blocks.
                rtcStatus.RTCAge = PacketFrame.GetDouble(data, ref frameIndex);
                rtcStatus.StationID = PacketFrame.GetInt32(data, ref frameIndex);
                rtcStatus.RTXError = (RTXErrorType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtcStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtcStatus;
        }
        /// <summary>
        /// Converts a packet to a fake RTCStatusExternal.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatusExternal"/> data.</returns>
        public static RTCStatusExternal ToFakeRTCExternalStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatusExternal rtcExtStatus = new RTCStatusExternal();
            try
            {
                int frameIndex = 2;
                rtcExtStatus.SourceBase = (RTCSourceBaseType)PacketFrame.GetByte(data, ref frameIndex);
                rtcExtStatus.SourceStatus = (RTCExternalSourceStatusType)PacketFrame.GetByte(data, ref frameIndex);
                // The string sits between fixed-size fields, so the offsets of BytesReceived and
                // TimeConnected depend on its length.
                rtcExtStatus.SourceStatusMsg = PacketFrame.GetString(data, ref frameIndex);
                rtcExtStatus.BytesReceived = PacketFrame.GetInt32(data, ref frameIndex);
                rtcExtStatus.TimeConnected = PacketFrame.GetInt32(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtcExtStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtcExtStatus;
        }
        /// <summary>
        /// Converts a packet to a fake RTCStatusSBAS.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatusSBAS"/> data.</returns>
        public static RTCStatusSBAS ToFakeRTCSBASStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatusSBAS rtcSBASStatus = new RTCStatusSBAS();
            try
            {
                int frameIndex = 2;
                rtcSBASStatus.SatelliteNumber = PacketFrame.GetByte(data, ref frameIndex);
                rtcSBASStatus.SNR = PacketFrame.GetDouble(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtcSBASStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtcSBASStatus;
        }
        /// <summary>
        /// Converts a packet to a fake RTCStatusOmniSTAR.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatusOmniSTAR"/> data.</returns>
        public static RTCStatusOmniSTAR ToFakeRTCSatelliteStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatusOmniSTAR rtcOmniSTARStatus = new RTCStatusOmniSTAR();
            try
            {
                int frameIndex = 2;
                rtcOmniSTARStatus.ChannelStatus = (OmniSTARChannelStatusType)PacketFrame.GetByte(data, ref frameIndex);
                rtcOmniSTARStatus.Frequency = PacketFrame.GetDouble(data, ref frameIndex);
                rtcOmniSTARStatus.DataRate = PacketFrame.GetInt32(data, ref frameIndex);
                rtcOmniSTARStatus.SNR = PacketFrame.GetDouble(data, ref frameIndex);
                rtcOmniSTARStatus.InputLevel = PacketFrame.GetDouble(data, ref frameIndex);
                rtcOmniSTARStatus.TimeOfSync = PacketFrame.GetDouble(data, ref frameIndex);
                rtcOmniSTARStatus.UserID = PacketFrame.GetInt32(data, ref frameIndex);
                rtcOmniSTARStatus.UserAccess = (OmniSTARUserAccessType)PacketFrame.GetByte(data, ref frameIndex);
                rtcOmniSTARStatus.DecoderState = (OmniSTARDecoderStateType)PacketFrame.GetByte(data, ref frameIndex);
                rtcOmniSTARStatus.QualityFigure = PacketFrame.GetDouble(data, ref frameIndex);
                rtcOmniSTARStatus.FirmwareVersion = PacketFrame.GetDouble(data, ref frameIndex);
                rtcOmniSTARStatus.ActivationType = (OmniSTARActivationType)PacketFrame.GetByte(data, ref frameIndex);
                // The deactivation date arrives as day and month bytes and a 16-bit year. It is
                // not checked for validity.
                rtcOmniSTARStatus.DeactivationDay = PacketFrame.GetByte(data, ref frameIndex);
                rtcOmniSTARStatus.DeactivationMonth = PacketFrame.GetByte(data, ref frameIndex);
                // The year is two bytes, so only values from -32768 to 32767 can be carried.
                rtcOmniSTARStatus.DeactivationYear = PacketFrame.GetInt16(data, ref frameIndex);
                rtcOmniSTARStatus.ElapsedActivationTime = PacketFrame.GetInt32(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtcOmniSTARStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtcOmniSTARStatus;
        }
        /// <summary>
        /// Converts a packet to a fake RTCStatusRTKRadio.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatusRTKRadio"/> data.</returns>
        public static RTCStatusRTKRadio ToFakeRTCRTKStatus(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatusRTKRadio rtkStatus = new RTCStatusRTKRadio();
            try
            {
                int frameIndex = 2;
                // Three status bytes are read, then three 32-bit counters, then the RMS double,
                // all in the sender's order.
                rtkStatus.RTKStatus = (RTKRadioStateType)PacketFrame.GetByte(data, ref frameIndex);
                rtkStatus.NoPositonReason = (RTKRadioNoPositionReasonType)PacketFrame.GetByte(data, ref frameIndex);
                rtkStatus.CannotSearchReason = (RTKRadioCannotSearchReasonType)PacketFrame.GetByte(data, ref frameIndex);
                rtkStatus.SearchCounter = PacketFrame.GetInt32(data, ref frameIndex);
                rtkStatus.InitCounter = PacketFrame.GetInt32(data, ref frameIndex);
                rtkStatus.CurrentInitCount = PacketFrame.GetInt32(data, ref frameIndex);
                rtkStatus.RMS = PacketFrame.GetDouble(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtkStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtkStatus;
        }
        /// <summary>
        /// Converts a packet to a fake RTKRadioErrorInfo.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTKRadioErrorInfo"/> data.</returns>
        public static RTKRadioErrorInfo ToFakeRTCRTKErrorInfo(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTKRadioErrorInfo rtkErrorInfo = new RTKRadioErrorInfo();
            try
            {
                int frameIndex = 2;
                rtkErrorInfo.ErrorStatus = (RTKRadioErrorStatusType)PacketFrame.GetByte(data, ref frameIndex);
                rtkErrorInfo.AdditionalErrorInfo = (RTKRadioAdditionalErrorInfoType)PacketFrame.GetByte(data, ref frameIndex);
                // BadInit sits between the byte fields and the 32-bit counter. Its width from
                // GetBool decides where the counter starts.
                rtkErrorInfo.BadInit = PacketFrame.GetBool(data, ref frameIndex);
                rtkErrorInfo.CurrentInitCount = PacketFrame.GetInt32(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtkErrorInfo = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtkErrorInfo;
        }
        /// <summary>
        /// Converts a packet to a fake RTKRadioFrequency.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTKRadioFrequency"/> data.</returns>
        public static RTKRadioFrequency ToFakeRTCRTKRadioFrequency(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTKRadioFrequency rtkRadioFrequency = new RTKRadioFrequency();
            try
            {
                int frameIndex = 2;

                // The channel ID comes before the frequency, and the selection flag is last.
                rtkRadioFrequency.ChannelID = PacketFrame.GetByte(data, ref frameIndex);
                rtkRadioFrequency.Frequency = PacketFrame.GetDouble(data, ref frameIndex);
                rtkRadioFrequency.IsSelected = PacketFrame.GetBool(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                rtkRadioFrequency = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtkRadioFrequency;
        }
        /// <summary>
        /// Converts a packet to a fake RTKRadioFrequencyListWrapper.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTKRadioFrequencyListWrapper"/> data.</returns>
        public static RTKRadioFrequencyListWrapper ToFakeRTCRTKRadioFrequencyList(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTKRadioFrequencyListWrapper rtkFrequencyList = null;
            try
            {
                int frameIndex = 2;

                int frequencyCount = PacketFrame.GetByte(data, ref frameIndex);
                // The array length comes straight from the one-byte count, so at most 255 doubles
                // are read. If fewer are present, the read throws and the method returns null.
                Array frequencies = Array.CreateInstance(typeof(double), frequencyCount);
                for (int index = 0; index < frequencyCount; index++)
                    frequencies.SetValue(PacketFrame.GetDouble(data, ref frameIndex), index);

                rtkFrequencyList = new RTKRadioFrequencyListWrapper(frequencies);
            }
            catch (Exception exc)
            {
                rtkFrequencyList = null;
                Logger.Instance.LogFatal(exc);
            }
            return rtkFrequencyList;
        }
        /// <summary>
        /// Converts a packet to a fake RTCStatusITRFEpoch.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatusITRFEpoch"/> data.</returns>
        public static RTCStatusITRFEpoch ToFakeRTCStatusITRFEpoch(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatusITRFEpoch itrfEpochStatus = new RTCStatusITRFEpoch();
            try
            {
                int frameIndex = 2;

                // The status layout repeats the settings fields up to the tectonic plate, then
                // adds three velocity doubles instead of ApplyFlag.
                itrfEpochStatus.FrameFlag = PacketFrame.GetByte(data, ref frameIndex);
                itrfEpochStatus.Epoch = PacketFrame.GetInt16(data, ref frameIndex);
                itrfEpochStatus.TectonicPlate = PacketFrame.GetByte(data, ref frameIndex);
                itrfEpochStatus.VelocityX = PacketFrame.GetDouble(data, ref frameIndex);
                itrfEpochStatus.VelocityY = PacketFrame.GetDouble(data, ref frameIndex);
                itrfEpochStatus.VelocityZ = PacketFrame.GetDouble(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                itrfEpochStatus = null;
                Logger.Instance.LogFatal(exc);
            }
            return itrfEpochStatus;
        }

        /// <summary>
        /// Converts a packet to a fake RTCStatusRTXSubscription.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCStatusRTXSubscription"/> data.</returns>
        public static RTCStatusRTXSubscription ToFakeRTCStatusRTXSubscription(byte[] data)
        {
            if (data == null || data.Length == 0) return null;

            RTCStatusRTXSubscription status = new RTCStatusRTXSubscription();
            try
            {
                int frameIndex = 2;

                // The RTX type byte comes first, then the start and end times as 64-bit tick
                // counts, then the exemption byte.
                status.Type = (RTXType)PacketFrame.GetByte(data, ref frameIndex);
                // The 64-bit values are read as DateTime ticks. The resulting DateTime has Kind
                // Unspecified, so any UTC or local meaning has to come from the sender's
                // convention.
                status.StartDate = new DateTime(PacketFrame.GetInt64(data, ref frameIndex));
                status.EndDate = new DateTime(PacketFrame.GetInt64(data, ref frameIndex));
                status.Exemption = (RTXExemptionType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                status = null;
                Logger.Instance.LogFatal(exc);
            }
            return status;
        }

        /// <summary>
        /// Converts a AuthorizationOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="AuthorizationOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(AuthorizationOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write authorization data
                    PacketFrame.Write(mStream, dataObject.AuthorizationData);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.AuthorizationOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a ReceiverOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="ReceiverOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(ReceiverOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write operation type
                    PacketFrame.Write(mStream, (byte)dataObject.Operation);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.ReceiverOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a DebugLevelOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="DebugLevelOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(DebugLevelOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write debug level
                    PacketFrame.Write(mStream, (byte)dataObject.DebugLevel);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.DebugLevelOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a DebugFileOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="DebugFileOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(DebugFileOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write debug file
                    PacketFrame.Write(mStream, dataObject.DebugFile);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.DebugFileOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a RequestOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="RequestOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(RequestOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write operation type
                    PacketFrame.Write(mStream, (byte)dataObject.Type);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.RequestOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a LoggingOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="LoggingOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(LoggingOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write operation type
                    PacketFrame.Write(mStream, (byte)dataObject.Operation);
                    // write filename
                    PacketFrame.Write(mStream, dataObject.Filename);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.LoggingOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a SetDataCollectorInfoOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="SetDataCollectorInfoOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(SetDataCollectorInfoOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write data collector id
                    PacketFrame.Write(mStream, dataObject.ID);
                    // write data collector serial number
                    PacketFrame.Write(mStream, dataObject.SerialNumber);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.SetDataCollectorInfoOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a SetAntennaInfoOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="SetAntennaInfoOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(SetAntennaInfoOperation dataObject)
        {
            if (dataObject == null)
                return null;

            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write antenna code
                    PacketFrame.Write(mStream, dataObject.AntennaCode);
                    // write antenna ID
                    PacketFrame.Write(mStream, BitConverter.GetBytes((short)dataObject.AntennaID));
                    // write antenna height
                    PacketFrame.Write(mStream, BitConverter.GetBytes(dataObject.Height));

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.SetAntennaInfoOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a SetPPAInfoOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="SetPPAInfoOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(SetPPAInfoOperation dataObject)
        {
            if (dataObject == null)
                return null;

            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write baseline length
                    PacketFrame.Write(mStream, BitConverter.GetBytes(dataObject.BaselineLength));

                    // write elevation mask
                    PacketFrame.Write(mStream, BitConverter.GetBytes(dataObject.ElevationMask));

                    // write GLONASS status
                    PacketFrame.Write(mStream, BitConverter.GetBytes(dataObject.UseGLONASS));

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.SetPPAInfoOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a ReplayFileOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="ReplayFileOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(ReplayFileOperation dataObject)
        {
            if (dataObject == null)
                return null;

            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write replay file
                    PacketFrame.Write(mStream, dataObject.ReplayFile);
                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.ReplayFileOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts an AddRecogniserOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="AddRecogniserOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(AddRecogniserOperation dataObject)
        {
            if (dataObject == null)
                return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write protocol
                    PacketFrame.Write(mStream, (byte)dataObject.Protocol);

                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.AddRecogniserOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }

        /// <summary>
        /// Converts a InstallRTXSubscriptionOperation to a packet data.
        /// </summary>
        /// <param name="dataObject"><see cref="InstallRTXSubscriptionOperation"/> object to convert to packet data.</param>
        /// <returns>Packet data or null if conversion fails.</returns>
        public static byte[] ToPacket(InstallRTXSubscriptionOperation dataObject)
        {
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                using (System.IO.MemoryStream mStream = new System.IO.MemoryStream())
                {
                    // write data
                    PacketFrame.Write(mStream, dataObject.SubscriptionKey);
                    // create the packet
                    packet = PacketFrame.CreatePacket(PacketID.InstallRTXSubscriptionOperation, mStream.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return packet;
        }



        // ReceiverSettings
        /// <summary>
        /// Converts packet data to ReceiverSettings.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="ReceiverSettings"/> data.</returns>
        public static ReceiverSettings ToReceiverSettings(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            // The offset starts at 2, past the leading bytes ahead of the payload. The overload
            // taking ref int is then given the start of the payload.
            int frameIndex = 2;
            return (ToReceiverSettings(data, ref frameIndex));
        }

        // RealtimeSettings
        /// <summary>
        /// Converts packet data to RealtimeSettings.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RealtimeSettings"/> data.</returns>
        public static RealtimeSettings ToRealtimeSettings(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRealtimeSettings(data, ref frameIndex));
        }

        // RTCSettingsExternal
        /// <summary>
        /// Converts packet data to RTCSettingsExternal.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsExternal"/> data.</returns>
        public static RTCSettingsExternal ToRTCSettingsExternal(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsExternal(data, ref frameIndex));
        }

        // RTCSettingsReceiverPort
        /// <summary>
        /// Converts packet data to RTCSettingsReceiverPort.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsReceiverPort"/> data.</returns>
        public static RTCSettingsReceiverPort ToRTCSettingsReceiverPort(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsReceiverPort(data, ref frameIndex));
        }

        // RTCSettingsSerialPort
        /// <summary>
        /// Converts packet data to RTCSettingsSerialPort.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsSerialPort"/> data.</returns>
        public static RTCSettingsSerialPort ToRTCSettingsSerialPort(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsSerialPort(data, ref frameIndex));
        }

        // RTCSettingsDirectDial
        /// <summary>
        /// Converts packet data to RTCSettingsDirectDial.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsDirectDial"/> data.</returns>
        public static RTCSettingsDirectDial ToRTCSettingsDirectDial(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsDirectDial(data, ref frameIndex));
        }

        // RTCSettingsInternet
        /// <summary>
        /// Converts packet data to RTCSettingsInternet.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsInternet"/> data.</returns>
        public static RTCSettingsInternet ToRTCSettingsInternet(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsInternet(data, ref frameIndex));
        }

        // RTCSettingsOmniSTAR
        /// <summary>
        /// Converts packet data to RTCSettingsOmniSTAR.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsOmniSTAR"/> data.</returns>
        public static RTCSettingsOmniSTAR ToRTCSettingsOmniSTAR(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsOmniSTAR(data, ref frameIndex));
        }

        // RTCSettingsSBAS
        /// <summary>
        /// Converts packet data to fake RTCSettingsSBAS.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsSBAS"/> data.</returns>
        public static RTCSettingsSBAS ToFakeRTCSettingsSBAS(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            // Only the one-byte test-mode flag is read after the offset.
            return (ToRTCSettingsSBAS(data, ref frameIndex));
        }

        // RTCSettingsRTKRadio
        /// <summary>
        /// Converts packet data to RTCSettingsRTKRadio.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsRTKRadio"/> data.</returns>
        public static RTCSettingsRTKRadio ToRTCRTKSettings(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            // This delegates to the stream reader starting at the payload offset. The method name
            // differs from the type it returns.
            return (ToRTCSettingsRTKRadio(data, ref frameIndex));
        }

        // RTCSettingsITRFEpoch
        /// <summary>
        /// Converts packet data to fake RTCSettingsITRFEpoch.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="RTCSettingsITRFEpoch"/> data.</returns>
        public static RTCSettingsITRFEpoch ToFakeRTCSettingsITRFEpoch(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            int frameIndex = 2;
            return (ToRTCSettingsITRFEpoch(data, ref frameIndex));
        }

        // ***SUBCONVERSIONS***
        // ReceiverSettings
        /// <summary>
        /// Converts the packet data to ReceiverSettings object. This can be used in collection processing, using the frameIndex
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The current frame index to start reading the data</param>
        /// <returns><see cref="ReceiverSettings"/> data.</returns>
        public static ReceiverSettings ToReceiverSettings(byte[] data, ref int frameIndex)
        {
            // Unlike the whole-packet readers, this one does not return null when parsing fails.
            // It returns the object as far as it got, and frameIndex stays wherever reading
            // stopped.
            if (data == null || data.Length == 0) return null;
            ReceiverSettings rs = new ReceiverSettings();
            try
            {
                rs.MinimumElevationAngleMask = PacketFrame.GetDouble(data, ref frameIndex);
                rs.MinimumSNRMask = PacketFrame.GetDouble(data, ref frameIndex);
                rs.ConnectionName = PacketFrame.GetString(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rs;
        }
        /// <summary>
        /// Converts the packet data to RealtimeSettings object. This can be used in collection processing, using the frameIndex
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The current frame index to start reading the data</param>
        /// <returns><see cref="RealtimeSettings"/> data.</returns>
        public static RealtimeSettings ToRealtimeSettings(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RealtimeSettings rs = new RealtimeSettings();
            try
            {
                // The mask must be read before any block, because it alone tells which optional
                // blocks follow the RTC block and in what order.
                RealtimeSettingsMask mask = (RealtimeSettingsMask)PacketFrame.GetUInt16(data, ref frameIndex);
                // The RTC block is read whatever the mask says, because the writer always emits
                // it. The RTC bit is never tested.
                RTCSettings rtc = ToRTCSettings(data, ref frameIndex);
                // The values are copied field by field into the RTCSettings instance the new
                // RealtimeSettings already holds, rather than replacing it.
                rs.RTCSettings.Source = rtc.Source;
                rs.RTCSettings.BackupSource = rtc.BackupSource;
                rs.RTCSettings.RTCAgeLimit = rtc.RTCAgeLimit;
                // Each test keeps the writer's order: External, ReceiverPort, SerialPort,
                // DirectDial, Internet, OmniSTAR, SBAS, RTKRadio, ITRFEpoch. If a section is
                // reordered here but not in ToPacket(Stream, RealtimeSettings), every later field
                // is read from the wrong offset.
                if (RealtimeSettingsMask.RealtimeSettingsMask_External == (RealtimeSettingsMask.RealtimeSettingsMask_External & mask))
                    rs.ExternalSettings = ToRTCSettingsExternal(data, ref frameIndex);
                // The receiver port block is read only when its bit is set. Without the bit, its
                // bytes belong to the next present section.
                if (RealtimeSettingsMask.RealtimeSettingsMask_ReceiverPort == (RealtimeSettingsMask.RealtimeSettingsMask_ReceiverPort & mask))
                    rs.ReceiverPortSettings = ToRTCSettingsReceiverPort(data, ref frameIndex);
                if (RealtimeSettingsMask.RealtimeSettingsMask_SerialPort == (RealtimeSettingsMask.RealtimeSettingsMask_SerialPort & mask))
                    rs.SerialPortSettings = ToRTCSettingsSerialPort(data, ref frameIndex);
                if (RealtimeSettingsMask.RealtimeSettingsMask_DirectDial == (RealtimeSettingsMask.RealtimeSettingsMask_DirectDial & mask))
                    rs.DirectDialSettings = ToRTCSettingsDirectDial(data, ref frameIndex);
                if (RealtimeSettingsMask.RealtimeSettingsMask_Internet == (RealtimeSettingsMask.RealtimeSettingsMask_Internet & mask))
                    rs.InternetSettings = ToRTCSettingsInternet(data, ref frameIndex);
                if (RealtimeSettingsMask.RealtimeSettingsMask_OmniSTAR == (RealtimeSettingsMask.RealtimeSettingsMask_OmniSTAR & mask))
                    rs.OmniSTARSettings = ToRTCSettingsOmniSTAR(data, ref frameIndex);
                if (RealtimeSettingsMask.RealtimeSettingsMask_SBAS == (RealtimeSettingsMask.RealtimeSettingsMask_SBAS & mask))
                    rs.SBASSettings = ToRTCSettingsSBAS(data, ref frameIndex);
                // The RTK radio block starts at the current offset, so earlier sections present
                // without their bits would misalign it.
                if (RealtimeSettingsMask.RealtimeSettingsMask_RTKRadio == (RealtimeSettingsMask.RealtimeSettingsMask_RTKRadio & mask))
                    rs.RTKRadioSettings = ToRTCSettingsRTKRadio(data, ref frameIndex);
                // ITRFEpoch is the last section. Any bytes after it are ignored.
                if (RealtimeSettingsMask.RealtimeSettingsMask_ITRFEpoch == (RealtimeSettingsMask.RealtimeSettingsMask_ITRFEpoch & mask))
                    rs.ITRFEpochSettings = ToRTCSettingsITRFEpoch(data, ref frameIndex);

            }
            catch (Exception exc)
            {
                // A failure part way through still returns the partly filled settings, not null.
                // Sections read before the failure keep their values and later ones stay unset.
                Logger.Instance.LogFatal(exc);
            }
            return rs;
        }
        /// <summary>
        /// Converts the raw data to a RTCSettings object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettings"/> data.</returns>
        public static RTCSettings ToRTCSettings(byte[] data, ref int frameIndex)
        {
            // This overload never checks a mask bit. It is called unconditionally because the RTC
            // block is always present in a RealtimeSettings payload.
            if (data == null || data.Length == 0) return null;
            RTCSettings rtcSettings = new RTCSettings();
            try
            {
                rtcSettings.Source = (RTCSourceType)PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.BackupSource = (RTCBackupSourceType)PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.RTCAgeLimit = (RTCAgeLimit)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsExternal
        /// <summary>
        /// Converts the raw data to a RTCSettingsExternal object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsExternal"/> data.</returns>
        public static RTCSettingsExternal ToRTCSettingsExternal(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsExternal rtcSettings = new RTCSettingsExternal();
            try
            {
                rtcSettings.SourceBase = (RTCSourceBaseType)PacketFrame.GetByte(data, ref frameIndex);
                // StationID is read as two bytes, matching the short the writer emits. Values
                // written outside the short range come back wrapped.
                rtcSettings.StationID = PacketFrame.GetInt16(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsReceiverPort
        /// <summary>
        /// Converts the raw data to a RTCSettingsReceiverPort object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsReceiverPort"/> data.</returns>
        public static RTCSettingsReceiverPort ToRTCSettingsReceiverPort(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsReceiverPort rtcSettings = new RTCSettingsReceiverPort();
            try
            {
                rtcSettings.ReceiverPort = (ReceiverPortType)PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.Protocol = (RTCProtocolType)PacketFrame.GetByte(data, ref frameIndex);
                // The order matches the receiver port writer: two single bytes, a 32-bit baud
                // rate, then three bytes.
                rtcSettings.BaudRate = PacketFrame.GetInt32(data, ref frameIndex);
                rtcSettings.DataBits = PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.StopBits = PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.Parity = (ParityType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsSerialPort
        /// <summary>
        /// Converts the raw data to a RTCSettingsSerialPort object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsSerialPort"/> data.</returns>
        public static RTCSettingsSerialPort ToRTCSettingsSerialPort(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsSerialPort rtcSettings = new RTCSettingsSerialPort();
            try
            {
                // The port name is read first, and its length sets the offset of the baud rate.
                rtcSettings.SerialPort = PacketFrame.GetString(data, ref frameIndex);
                rtcSettings.BaudRate = PacketFrame.GetInt32(data, ref frameIndex);
                rtcSettings.DataBits = PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.StopBits = PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.Parity = (ParityType)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsDirectDial
        /// <summary>
        /// Converts the raw data to a RTCSettingsDirectDial object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsDirectDial"/> data.</returns>
        public static RTCSettingsDirectDial ToRTCSettingsDirectDial(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsDirectDial rtcSettings = new RTCSettingsDirectDial();
            try
            {
                // The modem ID is read before the phone number, which is the order the writer
                // uses.
                rtcSettings.ModemID = PacketFrame.GetString(data, ref frameIndex);
                rtcSettings.PhoneNumber = PacketFrame.GetString(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsInternet
        /// <summary>
        /// Converts the raw data to a RTCSettingsInternet object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsInternet"/> data.</returns>
        public static RTCSettingsInternet ToRTCSettingsInternet(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsInternet rtcSettings = new RTCSettingsInternet();
            try
            {
                rtcSettings.URL = PacketFrame.GetString(data, ref frameIndex);
                // The port is read as an unsigned 16-bit value to match the ushort cast used when
                // writing.
                rtcSettings.Port = PacketFrame.GetUInt16(data, ref frameIndex);
                rtcSettings.ServerDetails = PacketFrame.GetString(data, ref frameIndex);
                rtcSettings.ServerType = (InternetSourceType)PacketFrame.GetByte(data, ref frameIndex);
                rtcSettings.UserID = PacketFrame.GetString(data, ref frameIndex);
                rtcSettings.Password = PacketFrame.GetString(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsOmniSTAR
        /// <summary>
        /// Converts the raw data to a RTCSettingsOmniSTAR object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsOmniSTAR"/> data.</returns>
        public static RTCSettingsOmniSTAR ToRTCSettingsOmniSTAR(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsOmniSTAR rtcSettings = new RTCSettingsOmniSTAR();
            try
            {
                // The order is the service type, the frequency as a double, then a 32-bit data
                // rate.
                rtcSettings.ServiceType = (OmniSTARServiceType)PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.Frequency = PacketFrame.GetDouble(data, ref frameIndex);
                rtcSettings.DataRate = PacketFrame.GetInt32(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsSBAS
        /// <summary>
        /// Converts the raw data to a fake RTCSettingsSBAS object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsSBAS"/> data.</returns>
        public static RTCSettingsSBAS ToRTCSettingsSBAS(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsSBAS rtcSettings = new RTCSettingsSBAS();
            try
            {
                // The SBAS block holds this one flag only.
                rtcSettings.AllowTestMode = PacketFrame.GetBool(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        // RTCSettingsRTKRadio
        /// <summary>
        /// Converts the raw data to a RTCSettingsRTKRadio object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsRTKRadio"/> data.</returns>
        public static RTCSettingsRTKRadio ToRTCSettingsRTKRadio(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsRTKRadio rtcSettings = new RTCSettingsRTKRadio();
            try
            {
                // The field order must match ToPacket(Stream, RTCSettingsRTKRadio) entry for
                // entry.
                rtcSettings.RTKFlags = (RTKRadioFlagType)PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.RTKMode = (RTKRadioModeType)PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.RTKApplication = (RTKRadioApplicationType)PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.INSMode = (RTKRadioINSModeType)PacketFrame.GetInt16(data, ref frameIndex);
                // StationID is read as two bytes, matching the (short) cast in the writer.
                rtcSettings.StationID = PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.EnableRTKRadio = PacketFrame.GetBool(data, ref frameIndex);
                rtcSettings.RTKRadioChannelID = PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.RTKRadioBaseMode = (RTKRadioBaseModeType)PacketFrame.GetInt16(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }
        /// <summary>
        /// Converts the raw data to a fake RTCSettingsITRFEpoch object using the provided frameIndex.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <param name="frameIndex">The index in the frame to start converting the data from</param>
        /// <returns><see cref="RTCSettingsITRFEpoch"/> data.</returns>
        public static RTCSettingsITRFEpoch ToRTCSettingsITRFEpoch(byte[] data, ref int frameIndex)
        {
            if (data == null || data.Length == 0) return null;
            RTCSettingsITRFEpoch rtcSettings = new RTCSettingsITRFEpoch();
            try
            {
                // The order is the frame flag, the epoch, the plate, then the apply flag, matching
                // the ITRFEpoch writer.
                rtcSettings.FrameFlag = PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.Epoch = PacketFrame.GetInt16(data, ref frameIndex);
                rtcSettings.TectonicPlate = PacketFrame.GetInt16(data, ref frameIndex);
                // ApplyFlag is read as an unsigned 16-bit value, matching the ushort cast in the
                // writer.
                rtcSettings.ApplyFlag = PacketFrame.GetUInt16(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return rtcSettings;
        }

        /// <summary>
        /// Converts a packet to a SettingsChangeID.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns>SettingsChangeID data.</returns>
        public static SettingsChangeID ToSettingsChangeID(byte[] data)
        {
            // None is returned for an empty packet and also when parsing fails, the same result as
            // a packet that actually carries None.
            if (data == null || data.Length == 0) return SettingsChangeID.None;

            SettingsChangeID settingsType = SettingsChangeID.None;
            try
            {
                int frameIndex = 2;
                // Only the kind byte is read. The flags, error string and body are left for
                // ToSettingsChange.
                settingsType = (SettingsChangeID)PacketFrame.GetByte(data, ref frameIndex);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return settingsType;
        }

        /// <summary>
        /// Converts packet data to ISettingsChange.
        /// </summary>
        /// <param name="data">Packet data to convert.</param>
        /// <returns><see cref="ISettingsChange"/> data.</returns>
        public static ISettingsChange ToSettingsChange(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            ISettingsChange settingsChanged = null;
            try
            {
                int frameIndex = 2;
                // The header is the settings kind, then one flags byte, then the error string,
                // then the settings body. This is the same order both ToPacket overloads for
                // settings changes write.
                SettingsChangeID type = (SettingsChangeID)PacketFrame.GetByte(data, ref frameIndex);
                // The flags go on the wire as a single byte, so only the low eight bits of
                // ChangeReasonFlags survive.
                int changedFlags = PacketFrame.GetByte(data, ref frameIndex);
                string error = PacketFrame.GetString(data, ref frameIndex);
                // A kind other than ReceiverSettings or RealtimeSettings leaves the result null
                // even though the header parsed, so callers must handle null for unknown kinds.
                switch (type)
                {
                    case SettingsChangeID.ReceiverSettings:
                        // Reading continues from the shared frameIndex, which now sits just after
                        // the error string, where the writer placed the settings body.
                        settingsChanged = new ReceiverSettingsChange(ToReceiverSettings(data, ref frameIndex), changedFlags, error);
                        break;
                    case SettingsChangeID.RealtimeSettings:
                        settingsChanged = new RealtimeSettingsChange(ToRealtimeSettings(data, ref frameIndex), changedFlags, error);
                        break;
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }
            return settingsChanged;
        }

        /// <summary>
        /// Each section has its own bit, so the values can be combined. The underlying type is
        /// ushort to match the two bytes written for the mask. A new section needs a free bit here
        /// and a matching step in both the writer and the reader.
        /// </summary>
        [Flags()]
        private enum RealtimeSettingsMask : ushort
        {
            /// <summary>
            /// This bit is always set by the writer and never tested by the reader.
            /// </summary>
            RealtimeSettingsMask_RTC = 0x0001,
            RealtimeSettingsMask_External = 0x0002,
            RealtimeSettingsMask_ReceiverPort = 0x0004,
            RealtimeSettingsMask_SerialPort = 0x0008,
            RealtimeSettingsMask_DirectDial = 0x0010,
            RealtimeSettingsMask_Internet = 0x0020,
            RealtimeSettingsMask_OmniSTAR = 0x0040,
            RealtimeSettingsMask_SBAS = 0x0080,
            RealtimeSettingsMask_RTKRadio = 0x0100,
            /// <summary>
            /// Bits above 0x0200 are unused, and the reader ignores them.
            /// </summary>
            RealtimeSettingsMask_ITRFEpoch = 0x0200
        };
    }
}
