/*
 * Turns GNSS receiver data into byte-array packets, and turns incoming command payloads back into
 * operation objects. Each ToPacket overload writes its fields in a fixed order into a MemoryStream
 * through PacketFrame.Write. Most then frame the body with PacketFrame.CreatePacket under a
 * PacketID. The RTCSettings family instead returns the bare body, so that
 * ToPacket(RealtimeSettings) can nest those bodies inside its own packet. Most overloads that take
 * an interop data object release it with Marshal.FinalReleaseComObject in a finally block, so
 * callers must not touch that object afterwards. The To...Operation parsers read from offset 2
 * with one shared ref index, and return null on empty input or on any failure, logging the failure
 * through Logger.Instance.LogFatal.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using Interop.ActiveGNSS;
using GNSSServerProxy;
using TestModeDebugLevel = GNSSServerProxy.ActiveGNSS.TestModeDebugLevel;
using DeviceProtocolType = GNSSServerProxy.ActiveGNSS.DeviceProtocolType;
using GNSSServerProxy.Operations;

namespace GNSSServer
{
    /// <summary>
    /// Stateless set of static converters; nothing is shared between calls, so the only ordering
    /// that matters is the field order inside each method, which a decoder on the other side has to
    /// mirror exactly.
    /// </summary>
    static class GNSSPacketConverter
    {
        /// <summary>
        /// Bit flags announcing which optional sub-settings blocks a RealtimeSettings packet
        /// carries. Each value is a distinct power of two, so they combine with OR. The UInt16
        /// backing is needed because ITRFEpoch (0x200) does not fit in one byte, and the mask is
        /// written as two bytes.
        /// </summary>
        [Flags]
        private enum RealtimeSettingsMask : UInt16
        {
            RealtimeSettingsMask_RTC = 0x01,
            RealtimeSettingsMask_External = 0x02,
            RealtimeSettingsMask_ReceiverPort = 0x04,
            RealtimeSettingsMask_SerialPort = 0x08,
            RealtimeSettingsMask_DirectDial = 0x10,
            RealtimeSettingsMask_Internet = 0x20,
            RealtimeSettingsMask_OmniSTAR = 0x40,
            RealtimeSettingsMask_SBAS = 0x80,
            RealtimeSettingsMask_RTKRadio = 0x100,
            RealtimeSettingsMask_ITRFEpoch = 0x200
        }

        #region ToPacket
        /// <summary>
        /// Payload is a single byte: the logging status enum narrowed to Byte, so only enum values
        /// up to 255 round-trip intact.
        /// </summary>
        public static byte[] ToPacket(LoggingStatusType loggingStatus)
        {
            // Starts as null so that if anything below throws, the caller receives null instead of
            // a partial packet.
            byte[] packet = null;
            try
            {
                // ToArray copies only the bytes actually written, whatever capacity the stream
                // grew to.
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (Byte)loggingStatus);
                // CreatePacket tags the body with PacketID.LoggingStatus; the ID is what lets a
                // reader choose the matching decoder.
                packet = PacketFrame.CreatePacket(PacketID.LoggingStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed rather than rethrown; the method then returns
                // null, so every caller must be ready for a null packet.
                Logger.Instance.LogFatal(ex);
            }
            return packet;
        }

        /// <summary>
        /// Serializes the receiver description: five identity values first, then capability flags,
        /// port and channel values, and the accuracy level. Unlike the later interop overloads,
        /// this one does not release its argument.
        /// </summary>
        public static byte[] ToPacket(ReceiverCapabilities capabilities)
        {
            // A null argument yields a null packet immediately, with nothing logged.
            if (capabilities == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // The five identity values are handed to Write as they are, with no cast or
                // BitConverter step, unlike every field after them.
                PacketFrame.Write(memoryStream, capabilities.ReceiverIdentification);
                PacketFrame.Write(memoryStream, capabilities.ReceiverManufacturer);
                PacketFrame.Write(memoryStream, capabilities.ReceiverChipset);
                PacketFrame.Write(memoryStream, capabilities.ReceiverSerialNumber);
                PacketFrame.Write(memoryStream, capabilities.ReceiverVersion);
                // BitConverter.GetBytes on a bool yields exactly one byte, 1 for true and 0 for
                // false; the other flags in this method use the same encoding.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(capabilities.GNSSCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(capabilities.L2Capable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(capabilities.PowerLevelCapable));
                // The protocol enum is squeezed into one byte; its position between
                // PowerLevelCapable and BluetoothCapable is part of the layout.
                PacketFrame.Write(memoryStream, (Byte)capabilities.DeviceProtocol);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(capabilities.BluetoothCapable));
                PacketFrame.Write(memoryStream, (Byte)capabilities.ConnectedPort);
                PacketFrame.Write(memoryStream, (Byte)capabilities.ExternalPorts);
                // Channel counts are each written as one byte, L1 before L2.
                PacketFrame.Write(memoryStream, (Byte)capabilities.L1Channels);
                PacketFrame.Write(memoryStream, (Byte)capabilities.L2Channels);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(capabilities.ExternalAntennaCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(capabilities.HasInternalAntenna));
                // The accuracy level is the last byte of the body; anything appended later must go
                // after it to keep older readers aligned.
                PacketFrame.Write(memoryStream, (Byte)capabilities.AccuracyLevel);

                packet = PacketFrame.CreatePacket(PacketID.ReceiverCapabilities, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            return packet;
        }

        /// <summary>
        /// One-byte body holding the antenna status enum.
        /// </summary>
        public static byte[] ToPacket(AntennaStatus status)
        {
            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (Byte)status);
                packet = PacketFrame.CreatePacket(PacketID.AntennaStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            return packet;
        }

        /// <summary>
        /// Two-byte body: the connection status byte comes first, then the device status byte. Both
        /// travel under the DeviceStatus packet ID.
        /// </summary>
        public static byte[] ToPacket(ConnectionStatus connectionStatus, DeviceStatus deviceStatus)
        {
            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (Byte)connectionStatus);
                PacketFrame.Write(memoryStream, (Byte)deviceStatus);
                packet = PacketFrame.CreatePacket(PacketID.DeviceStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            return packet;
        }

        /// <summary>
        /// The status byte precedes the message, so a reader can take the fixed-size byte before
        /// decoding the variable-length string.
        /// </summary>
        public static byte[] ToPacket(ErrorStatus status, string errorMsg)
        {
            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (Byte)status);
                PacketFrame.Write(memoryStream, errorMsg);
                packet = PacketFrame.CreatePacket(PacketID.ErrorStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            return packet;
        }

        /// <summary>
        /// No null check here; the two values are written with BitConverter, so their byte widths
        /// follow the declared property types.
        /// </summary>
        public static byte[] ToPacket(ReceiverStatus receiverStatus)
        {
            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(receiverStatus.PowerLevelPercent));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(receiverStatus.ExternalAntenna));
                packet = PacketFrame.CreatePacket(PacketID.ReceiverStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            return packet;
        }

        /// <summary>
        /// Body is TimeOfWeek followed by UTCOffset. The interop object is released here whether or
        /// not serialization succeeded.
        /// </summary>
        public static byte[] ToPacket(DeviceTime dataObject)
        {
            // Returning early for null also skips the finally block, so nothing is released for a
            // null argument.
            if (dataObject == null) return null;
            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.TimeOfWeek));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.UTCOffset));
                packet = PacketFrame.CreatePacket(PacketID.DeviceTime, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                // FinalReleaseComObject drops the runtime callable wrapper's reference count to
                // zero; the caller's reference is unusable after this call.
                Marshal.FinalReleaseComObject(dataObject);
                // Clearing the parameter only affects this local copy; the caller's variable still
                // points at the released wrapper.
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Layout: four DOP values (PDOP, HDOP, VDOP, TDOP), the used-satellite count byte, the
        /// detail count byte, then one fixed record per satellite.
        /// </summary>
        public static byte[] ToPacket(Constellation dataObject)
        {
            if (dataObject == null) return null;

            // Declared outside the try so the count stays available after the header is built.
            int svCount = 0;
            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.DOPInfo.PDOP));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.DOPInfo.HDOP));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.DOPInfo.VDOP));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.DOPInfo.TDOP));
                // SatellitesUsed and the detail count are separate bytes; the first reports how
                // many are in use, and the second says how many records follow.
                PacketFrame.Write(memoryStream, (Byte)dataObject.SatellitesUsed);
                // The count is read once and reused as the loop bound, so the count byte and the
                // number of records written come from the same value.
                svCount = dataObject.SatelliteDetails.Count;
                PacketFrame.Write(memoryStream, (Byte)svCount);

                // Each record is: satellite number byte, system byte, elevation, azimuth, six
                // one-byte flags (tracked, used, disabled, SBAS, healthy, has ephemeris), then
                // IODE, SNRL1 and SNRL2.
                for (int index = 0; index < svCount; index++)
                {
                    PacketFrame.Write(memoryStream, (Byte)dataObject.SatelliteDetails[index].SatelliteNumber);
                    PacketFrame.Write(memoryStream, (Byte)dataObject.SatelliteDetails[index].System);
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].Elevation));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].Azimuth));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].IsTracked));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].IsUsed));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].IsDisabled));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].IsSBAS));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].IsHealthy));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].HasEphemeris));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].IODE));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].SNRL1));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SatelliteDetails[index].SNRL2));
                }

                // The finished body, header and all records, is framed once under
                // PacketID.Constellation.
                packet = PacketFrame.CreatePacket(PacketID.Constellation, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                // Child objects are released before the parent because reading
                // dataObject.SatelliteDetails and DOPInfo still needs the parent wrapper alive;
                // the null checks skip children that were never present.
                if (dataObject.SatelliteDetails != null)
                    Marshal.FinalReleaseComObject(dataObject.SatelliteDetails);
                if (dataObject.DOPInfo != null)
                    Marshal.FinalReleaseComObject(dataObject.DOPInfo);
                // The parent goes last, after both children have been released.
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }


        /// <summary>
        /// Layout: correction and frequency info, occupation type, the position group, the in-use
        /// count, the CEA and PPA accuracy pairs, solution time, the velocity group, then the
        /// engine and RTX position type bytes.
        /// </summary>
        public static byte[] ToPacket (PositionVelocity dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // The first three values are enums narrowed to single bytes; FrequencyMask in
                // between is written at its full width via BitConverter.
                PacketFrame.Write(memoryStream, (Byte)dataObject.CorrectionSourceType);
                PacketFrame.Write(memoryStream, (Byte)dataObject.CorrectionType);
                PacketFrame.Write(memoryStream, (Byte)dataObject.FrequencyAlgorithm);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.FrequencyMask));
                PacketFrame.Write(memoryStream, (Byte)dataObject.OccupationType);
                // The validity flag precedes latitude, longitude and altitude, which are written
                // whether or not it is true, so the record length stays the same either way.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Position.IsValid));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Position.Latitude));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Position.Longitude));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Position.Altitude));
                // In-use satellite count as one byte.
                PacketFrame.Write(memoryStream, (Byte)dataObject.InUseSVCount);
                // CEA and PPA each contribute a horizontal and then a vertical value, CEA first.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.CEA.Horizontal));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.CEA.Vertical));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.PPA.Horizontal));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.PPA.Vertical));
                PacketFrame.Write(memoryStream, (Byte)dataObject.SolutionTimeType);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.TimeOfPosition));
                // The velocity group follows the same pattern: a validity flag, then the
                // components, which are always present.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.IsValid));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.North));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.East));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.Up));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.Heading));
                // A one-byte lock flag sits between Heading and UnlockedHeading.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.HeadingIsLocked));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.UnlockedHeading));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Velocity.VelocityMS));
                PacketFrame.Write(memoryStream, (Byte)dataObject.EngineType);
                PacketFrame.Write(memoryStream, (Byte)dataObject.RTXPositionType);

                // Framed under PacketID.Position, even though the body also carries velocity.
                packet = PacketFrame.CreatePacket(PacketID.Position, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                // The four sub-objects are released before the parent, since reaching them goes
                // through the parent's properties; each is skipped if null.
                if (dataObject.CEA != null)
                    Marshal.FinalReleaseComObject(dataObject.CEA);
                if (dataObject.PPA != null)
                    Marshal.FinalReleaseComObject(dataObject.PPA);
                if (dataObject.Position != null)
                    Marshal.FinalReleaseComObject(dataObject.Position);
                if (dataObject.Velocity != null)
                    Marshal.FinalReleaseComObject(dataObject.Velocity);
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }


        /// <summary>
        /// Body is eight capability flags, each one byte from BitConverter.GetBytes(bool), so it is
        /// exactly eight bytes long.
        /// </summary>
        public static byte[] ToPacket(RTCCapabilities dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.ExternalCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.RTKRadioCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.OmniSTARCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.RTCAgeSettingCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.RTKCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SBASCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SBASZoneCapable));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.RTXCapable));

                packet = PacketFrame.CreatePacket(PacketID.RTCCapabilities, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Header: in-use count byte, corrected in-use count byte, and the percentage corrected,
        /// followed by the entry count and the entries.
        /// </summary>
        public static byte[] ToPacket(RTCCorrectionCollection dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (Byte)dataObject.InUseCount);
                PacketFrame.Write(memoryStream, (Byte)dataObject.CorrectedInUseCount);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.PercentageCorrected));
                // The count is one byte, and the loop below writes that many entries. Each entry
                // is a one-byte satellite number followed by the correction and the age.
                PacketFrame.Write(memoryStream, (Byte)dataObject.Count);

                // Entries are fetched through the collection's indexer. Only the collection itself
                // is released in the finally block; the entry objects the indexer returns are not
                // released here.
                for (int i = 0; i < dataObject.Count; i++)
                {
                    PacketFrame.Write(memoryStream, (Byte)dataObject[i].SatelliteNumber);
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject[i].PseudoRangeCorrection));
                    PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject[i].CorrectionAge));
                }

                packet = PacketFrame.CreatePacket(PacketID.RTCCorrectionCollection, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Source byte, RTCAge, StationID, then the RTX error byte; the two middle values keep
        /// their declared widths.
        /// </summary>
        public static byte[] ToPacket(RTCStatus dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.Source);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.RTCAge));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.StationID));
                PacketFrame.Write(memoryStream, (byte)dataObject.RTXError);

                packet = PacketFrame.CreatePacket(PacketID.RTCStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// The two one-byte enums come first, then the status message, then the received byte count
        /// and the connected time.
        /// </summary>
        public static byte[] ToPacket(RTCStatusExternal dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // SourceBase and SourceStatus are each narrowed to one byte.
                PacketFrame.Write(memoryStream, (byte)dataObject.SourceBase);
                PacketFrame.Write(memoryStream, (byte)dataObject.SourceStatus);
                PacketFrame.Write(memoryStream, dataObject.SourceStatusMsg);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.BytesReceived));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.TimeConnected));

                packet = PacketFrame.CreatePacket(PacketID.RTCExternalStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Two fields: the SBAS satellite number as one byte, and its SNR at full width.
        /// </summary>
        public static byte[] ToPacket(RTCStatusSBAS dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.SatelliteNumber);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SNR));

                packet = PacketFrame.CreatePacket(PacketID.RTCSBASStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// The longest status body. It holds channel status, signal and sync values, user identity
        /// and access, decoder state, quality and firmware values, activation type, the
        /// deactivation date, and elapsed activation time.
        /// </summary>
        public static byte[] ToPacket(RTCStatusOmniSTAR dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.ChannelStatus);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Frequency));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.DataRate));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SNR));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.InputLevel));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.TimeOfSync));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.UserID));
                PacketFrame.Write(memoryStream, (byte)dataObject.UserAccess);
                PacketFrame.Write(memoryStream, (byte)dataObject.DecoderState);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.QualityFigure));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.FirmwareVersion));
                PacketFrame.Write(memoryStream, (byte)dataObject.ActivationType);
                // The deactivation date is split up: day and month take one byte each, and the
                // year is forced to Int16, so the date occupies four bytes in total.
                PacketFrame.Write(memoryStream, (byte)dataObject.DeactivationDay);
                PacketFrame.Write(memoryStream, (byte)dataObject.DeactivationMonth);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)dataObject.DeactivationYear));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.ElapsedActivationTime));

                // Note the packet ID used for this body is RTCSatelliteStatus; a reader must map
                // that ID to this layout.
                packet = PacketFrame.CreatePacket(PacketID.RTCSatelliteStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Three one-byte codes (RTK status, no-position reason, cannot-search reason), then the
        /// search and init counters, the current init count, and RMS.
        /// </summary>
        public static byte[] ToPacket(RTCStatusRTKRadio dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.RTKStatus);
                PacketFrame.Write(memoryStream, (byte)dataObject.NoPositonReason);
                PacketFrame.Write(memoryStream, (byte)dataObject.CannotSearchReason);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.SearchCounter));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.InitCounter));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.CurrentInitCount));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.RMS));

                packet = PacketFrame.CreatePacket(PacketID.RTCRTKStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Two one-byte error codes, then the bad-init value and the current init count at their
        /// declared widths.
        /// </summary>
        public static byte[] ToPacket(RTKRadioErrorInfo dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.ErrorStatus);
                PacketFrame.Write(memoryStream, (byte)dataObject.AdditionalErrorInfo);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.BadInit));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.CurrentInitCount));

                packet = PacketFrame.CreatePacket(PacketID.RTCRTKErrorInfo, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Channel ID byte, then the frequency, then a one-byte selected flag.
        /// </summary>
        public static byte[] ToPacket(RTKRadioFrequency dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.ChannelID);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Frequency));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.IsSelected));

                packet = PacketFrame.CreatePacket(PacketID.RTCRTKRadioFrequency, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Frame flag and tectonic plate are one byte each, with the epoch forced to two bytes
        /// between them. The settings variant further down widens both flags to two bytes, so the
        /// two layouts differ.
        /// </summary>
        public static byte[] ToPacket(RTCStatusITRFEpoch dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.FrameFlag);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)dataObject.Epoch));
                PacketFrame.Write(memoryStream, (byte)dataObject.TectonicPlate);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.VelocityX));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.VelocityY));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.VelocityZ));

                packet = PacketFrame.CreatePacket(PacketID.RTCITRFEpochStatus, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Type byte, start and end as DateTime.Ticks, then the exemption byte.
        /// </summary>
        public static byte[] ToPacket(RTCStatusRTXSubscription dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.Type);
                // Ticks is an Int64, giving eight bytes per date; the reader can rebuild the value
                // with new DateTime(ticks). DateTime.Kind is not carried.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.StartDate.Ticks));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.EndDate.Ticks));
                PacketFrame.Write(memoryStream, (byte)dataObject.Exemption);

                packet = PacketFrame.CreatePacket(PacketID.RTCStatusRTXSubscription, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Two mask values at full width, then the connection name written through Write's own
        /// handling.
        /// </summary>
        public static byte[] ToPacket(ReceiverSettings dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.MinimumElevationAngleMask));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.MinimumSNRMask));
                PacketFrame.Write(memoryStream, dataObject.ConnectionName);

                packet = PacketFrame.CreatePacket(PacketID.ReceiverSettings, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Builds a presence mask and then appends each sub-settings body in a fixed order. The
        /// nested ToPacket calls release each sub-object, and the parent is released last.
        /// </summary>
        public static byte[] ToPacket(RealtimeSettings dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                // The RTC bit is always set, even though RTCSettings itself may be null. Only the
                // other nine bits depend on whether their sub-settings exist. For example, with
                // only External and SBAS present, the mask is 0x01 | 0x02 | 0x80 = 0x83.
                RealtimeSettingsMask settingsMask = RealtimeSettingsMask.RealtimeSettingsMask_RTC;
                if (dataObject.ExternalSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_External;
                if (dataObject.ReceiverPortSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_ReceiverPort;
                if (dataObject.SerialPortSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_SerialPort;
                if (dataObject.DirectDialSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_DirectDial;
                if (dataObject.InternetSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_Internet;
                if (dataObject.OmniSTARSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_OmniSTAR;
                if (dataObject.SBASSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_SBAS;
                if (dataObject.RTKRadioSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_RTKRadio;
                if (dataObject.ITRFEpochSettings != null)
                    settingsMask |= RealtimeSettingsMask.RealtimeSettingsMask_ITRFEpoch;

                MemoryStream memoryStream = new MemoryStream();
                // The mask is written as two bytes, so all ten bits, up to 0x200, survive.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((UInt16)settingsMask));
                // The ten nested bodies go in the same order as the mask bits, RTC through
                // ITRFEpoch. A reader walks the mask bits in that order to know which bodies
                // follow. Each nested call returns an unframed body, or null when that sub-setting
                // is absent.
                PacketFrame.Write(memoryStream, ToPacket(dataObject.RTCSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.ExternalSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.ReceiverPortSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.SerialPortSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.DirectDialSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.InternetSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.OmniSTARSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.SBASSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.RTKRadioSettings));
                PacketFrame.Write(memoryStream, ToPacket(dataObject.ITRFEpochSettings));

                // Only the outer body is framed; the nested parts carry no packet ID of their own.
                packet = PacketFrame.CreatePacket(PacketID.RealtimeSettings, memoryStream.ToArray());
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                // By this point the nested calls have already released every sub-object that was
                // present, so only the parent remains.
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Returns a bare body rather than a framed packet, so ToPacket(RealtimeSettings) can embed
        /// it. The body is three bytes: source, backup source and age limit.
        /// </summary>
        public static byte[] ToPacket(RTCSettings dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.Source);
                PacketFrame.Write(memoryStream, (byte)dataObject.BackupSource);
                // The age limit is narrowed to a single byte, so only values 0 to 255 fit
                // unchanged.
                PacketFrame.Write(memoryStream, (byte)dataObject.RTCAgeLimit);

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare three-byte body: SourceBase as one byte, then StationID forced to Int16.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsExternal dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.SourceBase);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)dataObject.StationID));

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare body: port byte, protocol byte, baud rate at its declared width, then data bits,
        /// stop bits and parity as one byte each.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsReceiverPort dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, (byte)dataObject.ReceiverPort);
                PacketFrame.Write(memoryStream, (byte)dataObject.Protocol);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.BaudRate));
                PacketFrame.Write(memoryStream, (byte)dataObject.DataBits);
                PacketFrame.Write(memoryStream, (byte)dataObject.StopBits);
                PacketFrame.Write(memoryStream, (byte)dataObject.Parity);

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Unlike the receiver-port variant, SerialPort is handed to Write as is rather than cast
        /// to a byte. The line settings that follow use the same layout as the receiver-port body.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsSerialPort dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, dataObject.SerialPort);
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.BaudRate));
                PacketFrame.Write(memoryStream, (byte)dataObject.DataBits);
                PacketFrame.Write(memoryStream, (byte)dataObject.StopBits);
                PacketFrame.Write(memoryStream, (byte)dataObject.Parity);

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare body of two values, the modem ID and then the phone number, both written without
        /// conversion.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsDirectDial dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, dataObject.ModemID);
                PacketFrame.Write(memoryStream, dataObject.PhoneNumber);

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {

                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare body: URL, port, server details, server type byte, user ID, password. The text
        /// fields are interleaved with fixed-size ones, so the order must match the reader exactly.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsInternet dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, dataObject.URL);
                // The port is forced to UInt16, so it always takes two bytes. For example, 2101 is
                // 0x0835 and is written as 35 08 on a little-endian machine.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((UInt16)dataObject.Port));
                PacketFrame.Write(memoryStream, dataObject.ServerDetails);
                PacketFrame.Write(memoryStream, (byte)dataObject.ServerType);
                PacketFrame.Write(memoryStream, dataObject.UserID);
                // The password goes into the body exactly as the interop object holds it.
                PacketFrame.Write(memoryStream, dataObject.Password);

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare body: service type, frequency and data rate.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsOmniSTAR dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // The service type is narrowed to a byte and then widened to Int16, so it takes
                // two bytes with a zero high byte. For example, 3 is written as 03 00 on a
                // little-endian machine.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.ServiceType));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.Frequency));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.DataRate));

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare one-byte body holding the AllowTestMode flag.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsSBAS dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.AllowTestMode));

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare body of fifteen bytes. It holds seven two-byte Int16 values: six enums narrowed to
        /// a byte and widened, plus StationID. It also holds the one-byte EnableRTKRadio flag,
        /// placed between StationID and the channel ID.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsRTKRadio dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.RTKFlags));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.RTKMode));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.RTKApplication));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.INSMode));
                // StationID is cast straight to Int16 without the byte step, so both of its bytes
                // can carry data.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)dataObject.StationID));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes(dataObject.EnableRTKRadio));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.RTKRadioChannelID));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.RTKRadioBaseMode));

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        /// <summary>
        /// Bare eight-byte body: frame flag, epoch and tectonic plate as Int16, then the apply flag
        /// as UInt16.
        /// </summary>
        public static byte[] ToPacket(RTCSettingsITRFEpoch dataObject)
        {
            if (dataObject == null) return null;

            byte[] packet = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                // Here the frame flag and plate take two bytes each, while the status packet
                // writes them as one byte; the two layouts are not interchangeable.
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.FrameFlag));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)dataObject.Epoch));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((Int16)(Byte)dataObject.TectonicPlate));
                PacketFrame.Write(memoryStream, BitConverter.GetBytes((UInt16)dataObject.ApplyFlag));

                packet = memoryStream.ToArray();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogFatal(ex);
            }
            finally
            {
                Marshal.FinalReleaseComObject(dataObject);
                dataObject = null;
            }
            return packet;
        }

        #endregion

        #region ExecuteOperation

        /// <summary>
        /// The command payload is decoded from offset 2 onward; the first two bytes are not read by
        /// any parser in this class.
        /// </summary>
        public static AuthorizationOperation ToAuthorizationOperation(byte[] data)
        {
            // Null or empty input returns null before any object is created, and nothing is
            // logged.
            if (data == null || data.Length == 0) return null;
            AuthorizationOperation authorizationOperation = new AuthorizationOperation();
            try
            {
                // The index is passed by ref, so each Get call advances it past what it consumed;
                // here a single string is read.
                int index = 2;
                authorizationOperation.AuthorizationData = PacketFrame.GetString(data, ref index);
            }
            catch (Exception ex)
            {
                // On any parse failure the half-built object is discarded and null is returned, so
                // callers never see a partly filled operation.
                authorizationOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return authorizationOperation;
        }

        /// <summary>
        /// Decodes one byte at offset 2 into the operation type.
        /// </summary>
        public static ReceiverOperation ToReceiverOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            ReceiverOperation receiverOperation = new ReceiverOperation();
            try
            {
                int index = 2;
                // The cast to the enum does no range check, so a byte with no named member passes
                // through as a bare numeric value.
                receiverOperation.Operation = (ReceiverOperation.OperationType)PacketFrame.GetByte(data, ref index);
            }
            catch (Exception ex)
            {
                receiverOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return receiverOperation;
        }

        /// <summary>
        /// Decodes one byte at offset 2 into the test-mode debug level, with the same unchecked
        /// enum cast.
        /// </summary>
        public static DebugLevelOperation ToDebugLevelOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            DebugLevelOperation debugLevelOperation = new DebugLevelOperation();
            try
            {
                int index = 2;
                debugLevelOperation.DebugLevel = (TestModeDebugLevel)PacketFrame.GetByte(data, ref index);
            }
            catch (Exception ex)
            {
                debugLevelOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return debugLevelOperation;
        }

        /// <summary>
        /// Decodes a single string starting at offset 2 as the debug file name.
        /// </summary>
        public static DebugFileOperation ToDebugFileOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            DebugFileOperation debugFileOperation = new DebugFileOperation();
            try
            {
                int index = 2;
                debugFileOperation.DebugFile = PacketFrame.GetString(data, ref index);
            }
            catch (Exception ex)
            {
                debugFileOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return debugFileOperation;
        }

        /// <summary>
        /// Decodes one byte at offset 2 into the requested type; the value is not validated against
        /// the enum.
        /// </summary>
        public static RequestOperation ToRequestOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            RequestOperation requestOperation = new RequestOperation();
            try
            {
                int index = 2;
                requestOperation.Type = (RequestOperation.RequestType)PacketFrame.GetByte(data, ref index);
            }
            catch (Exception ex)
            {
                requestOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return requestOperation;
        }

        /// <summary>
        /// Reads two fields in sequence: the operation byte at offset 2, then the file name.
        /// </summary>
        public static LoggingOperation ToLoggingOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            LoggingOperation loggingOperation = new LoggingOperation();
            try
            {
                int index = 2;
                loggingOperation.Operation = (LoggingOperation.OperationType)PacketFrame.GetByte(data, ref index);
                // Because the index was advanced by GetByte, the file name string begins at offset
                // 3.
                loggingOperation.Filename = PacketFrame.GetString(data, ref index);
            }
            catch (Exception ex)
            {
                loggingOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return loggingOperation;
        }

        /// <summary>
        /// Reads two strings back to back, the ID and then the serial number.
        /// </summary>
        public static SetDataCollectorInfoOperation ToSetDataCollectorInfoOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            SetDataCollectorInfoOperation setDataCollectorInfoOperation = new SetDataCollectorInfoOperation();
            try
            {
                int index = 2;
                setDataCollectorInfoOperation.ID = PacketFrame.GetString(data, ref index);
                // The second string starts wherever the first one ended, which the shared index
                // tracks.
                setDataCollectorInfoOperation.SerialNumber = PacketFrame.GetString(data, ref index);
            }
            catch (Exception ex)
            {
                setDataCollectorInfoOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return setDataCollectorInfoOperation;
        }

        /// <summary>
        /// Reads a string, then an Int16, then a double. The offsets of the two numbers depend on
        /// how long the encoded antenna code is.
        /// </summary>
        public static SetAntennaInfoOperation ToSetAntennaInfoOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            SetAntennaInfoOperation setAntennaInfoOperation = new SetAntennaInfoOperation();
            try
            {
                int index = 2;
                setAntennaInfoOperation.AntennaCode = PacketFrame.GetString(data, ref index);
                setAntennaInfoOperation.AntennaID = PacketFrame.GetInt16(data, ref index);
                setAntennaInfoOperation.Height = PacketFrame.GetDouble(data, ref index);
            }
            catch (Exception ex)
            {
                setAntennaInfoOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return setAntennaInfoOperation;
        }

        /// <summary>
        /// Reads two doubles, BaselineLength and then ElevationMask, followed by the UseGLONASS
        /// flag. All three are fixed-size fields, so the layout has no variable part.
        /// </summary>
        public static SetPPAInfoOperation ToSetPPAInfoOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            SetPPAInfoOperation setPPAInfoOperation = new SetPPAInfoOperation();
            try
            {
                int index = 2;
                setPPAInfoOperation.BaselineLength = PacketFrame.GetDouble(data, ref index);
                setPPAInfoOperation.ElevationMask = PacketFrame.GetDouble(data, ref index);
                setPPAInfoOperation.UseGLONASS = PacketFrame.GetBool(data, ref index);
            }
            catch (Exception ex)
            {
                setPPAInfoOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return setPPAInfoOperation;
        }

        /// <summary>
        /// Decodes a single string starting at offset 2 as the replay file name.
        /// </summary>
        public static ReplayFileOperation ToReplayFileOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            ReplayFileOperation replayFileOperation = new ReplayFileOperation();
            try
            {
                int index = 2;
                replayFileOperation.ReplayFile = PacketFrame.GetString(data, ref index);
            }
            catch (Exception ex)
            {
                replayFileOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return replayFileOperation;
        }

        /// <summary>
        /// Decodes one byte at offset 2 into the device protocol of the recogniser to add.
        /// </summary>
        public static AddRecogniserOperation ToAddRecogniserOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            AddRecogniserOperation addRecogniserOperation = new AddRecogniserOperation();
            try
            {
                int index = 2;
                // As with the other enum reads, a byte outside the named protocols is accepted
                // unchanged.
                addRecogniserOperation.Protocol = (DeviceProtocolType)PacketFrame.GetByte(data, ref index);
            }
            catch (Exception ex)
            {
                addRecogniserOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return addRecogniserOperation;
        }

        /// <summary>
        /// Decodes a single string starting at offset 2 as the subscription key.
        /// </summary>
        public static InstallRTXSubscriptionOperation ToInstallRTXSubscriptionOperation(byte[] data)
        {
            if (data == null || data.Length == 0) return null;
            InstallRTXSubscriptionOperation installRTXSubscriptionOperation = new InstallRTXSubscriptionOperation();
            try
            {
                int index = 2;
                installRTXSubscriptionOperation.SubscriptionKey = PacketFrame.GetString(data, ref index);
            }
            catch (Exception ex)
            {
                // A malformed key payload yields null after logging, like every other parser here.
                installRTXSubscriptionOperation = null;
                Logger.Instance.LogFatal(ex);
            }
            return installRTXSubscriptionOperation;
        }

        #endregion
    }
}
