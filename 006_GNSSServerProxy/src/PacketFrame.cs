/*
 * Builds and parses the framed binary packets exchanged with the server: two start bytes, a
 * two-byte payload length, a two-byte packet id, the payload, then two end bytes, with numbers in
 * BitConverter's byte order. The static To… methods assemble frames through CreatePacket and the
 * Write helpers. One PacketFrame instance per incoming byte stream feeds bytes to ReadPacket,
 * whose state persists between calls and which returns the id followed by the payload once a frame
 * closes. The From… methods take that returned array, read the id from its first two bytes and
 * parse the payload from offset 2. Most failures are logged and become a null, None or empty
 * result.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace GNSSServerProxy
{
    # region PacketFrame

    /// <summary>
    /// PacketFrame shared.
    /// </summary>
    public partial class PacketFrame : IDisposable
    {
        #region IDisposable implementation

        /// <summary>
        /// Detaches the payload stream before disposing it, so a second Dispose does nothing. A
        /// later ReadPacket still works, because the ID1 state creates a new stream when the field
        /// is null.
        /// </summary>
        public void Dispose()
        {
            MemoryStream packPayload = this._payload;
            this._payload = null;
            if (packPayload != null)
                packPayload.Dispose();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// The two start bytes must come first and in this order; ReadPacket rejects a frame whose
        /// second byte is not STX2.
        /// </summary>
        public static void AddHeader(Stream stream)
        {
            Write(stream, FRAME_PACKET_STX1);  // STX1
            Write(stream, FRAME_PACKET_STX2);  // STX2
        }

        public static void AddFooter(Stream stream)
        {
            Write(stream, FRAME_PACKET_ETX1); // ETX1
            Write(stream, FRAME_PACKET_ETX2); // ETX2
        }

        /// <summary>
        /// Layout: STX1 STX2, payload length (2 bytes), id (2 bytes), payload, ETX1 ETX2. For a
        /// 3-byte payload this gives 2+2+2+3+2 = 11 bytes. The length counts only the payload, not
        /// the id. ReadPacket decodes the length as unsigned, so payloads up to 65535 bytes
        /// round-trip even though the value is cast to short here. On any exception the method logs
        /// and returns null.
        /// </summary>
        public static byte[] CreatePacket(PacketID id, byte[] payload)
        {
            byte[] packet = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    AddHeader(ms);

                    // A null payload is encoded as length zero, the same as an empty one.
                    Write(ms, BitConverter.GetBytes((short)(payload == null ? 0 : payload.Length)));

                    Write(ms, BitConverter.GetBytes((short)id));

                    // Empty payloads write nothing here, so the id is followed directly by the
                    // footer, matching ReadPacket's jump from ID2 to ETX1 when the length is zero.
                    if (payload != null && payload.Length > 0)
                        Write(ms, payload);

                    AddFooter(ms);

                    packet = ms.ToArray();
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return packet;
        }

        /// <summary>
        /// Produces an id-only frame of 8 bytes: the two start bytes, a zero length, the id and the
        /// two end bytes.
        /// </summary>
        public static byte[] ToPacket(PacketID id)
        {
            byte[] packet = null;

            try
            {
                packet = CreatePacket(id, null);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return packet;
        }

        /// <summary>
        /// Expects the array returned by ReadPacket, whose first two bytes are the id. An array
        /// with one byte makes GetInt16 throw, which is logged and yields None.
        /// </summary>
        public static PacketID FromPacketID(byte[] data)
        {
            if (data == null || data.Length == 0)
                return PacketID.None;

            PacketID packetID = PacketID.None;

            try
            {
                int index = 0;
                packetID = (PacketID)GetInt16(data, ref index);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return packetID;
        }

        /// <summary>
        /// An empty Guid produces no packet (null). Otherwise the payload is the 16 bytes of
        /// Guid.ToByteArray, giving a 24-byte frame with the Terminate id.
        /// </summary>
        public static byte[] ToTerminatePacket(Guid guid)
        {
            if (Guid.Empty.Equals(guid))
                return null;

            byte[] packet = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Write(ms, guid.ToByteArray());

                    packet = PacketFrame.CreatePacket(PacketID.Terminate, ms.ToArray());
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return packet;
        }

        /// <summary>
        /// Starts at index 2 to skip the id in ReadPacket's output. GetGuid catches its own errors
        /// and returns Guid.Empty, so data too short to hold 16 bytes after the id also yields
        /// Empty. The packet id is not checked here.
        /// </summary>
        public static Guid FromTerminatePacket(byte[] data)
        {
            if (data == null || data.Length == 0)
                return Guid.Empty;

            Guid terminateGuid = Guid.Empty;

            try
            {
                int index = 2;
                terminateGuid = GetGuid(data, ref index);
            }
            catch (Exception exc)
            {
                terminateGuid = Guid.Empty;
                Logger.Instance.LogFatal(exc);
            }

            return terminateGuid;
        }

        /// <summary>
        /// The payload is the version text as a length-prefixed UTF-8 string. For example, version
        /// 1.2 becomes length 3 plus three bytes, a 5-byte payload.
        /// </summary>
        public static byte[] ToPingVersionPacket(Version version)
        {
            if (null == version)
                return null;

            byte[] packet = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Write(ms, version.ToString());

                    packet = PacketFrame.CreatePacket(PacketID.PingVersion, ms.ToArray());
                }
            }
            catch (Exception exc)
            {
                packet = null;
                Logger.Instance.LogFatal(exc);
            }

            return packet;
        }

        /// <summary>
        /// Same payload layout as the ping packet; only the id differs, so the receiver tells
        /// request and response apart by the id alone.
        /// </summary>
        public static byte[] ToPingVersionResponsePacket(Version version)
        {
            if (null == version)
                return null;

            byte[] packet = null;

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    Write(ms, version.ToString());

                    packet = PacketFrame.CreatePacket(PacketID.PingVersionResponse, ms.ToArray());
                }
            }
            catch (Exception exc)
            {
                packet = null;
                Logger.Instance.LogFatal(exc);
            }

            return packet;
        }

        /// <summary>
        /// Does not check the packet id; callers should check it with FromPacketID first. An empty
        /// string makes GetString return null, which gives null here. Text that Version cannot
        /// parse throws inside the try and is logged, also giving null.
        /// </summary>
        public static Version FromPingVersionPacket(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;

            Version exchVersion = null;

            try
            {
                int index = 2; // 2 bytes for packet id
                string sVersion = GetString(data, ref index);

                if (sVersion == null)
                    return null;

                exchVersion = new Version(sVersion);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return exchVersion;
        }

        /// <summary>
        /// Identical parsing to FromPingVersionPacket; it is kept separate only to name the
        /// response case.
        /// </summary>
        public static Version FromPingVersionResponsePacket(byte[] data)
        {
            if (data == null || data.Length == 0)
                return null;

            Version exchVersion = null;

            try
            {
                int index = 2; // 2 bytes for packet id
                string sVersion = GetString(data, ref index);

                if (sVersion == null)
                    return null;

                exchVersion = new Version(sVersion);
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return exchVersion;
        }
        #endregion

    }

    #endregion

    # region PacketFrame

    /// <summary>
    /// PacketFrame implementation.
    /// </summary>
    public partial class PacketFrame
    {
        #region enum ParseState

        /// <summary>
        /// One state for each byte position in a frame; Payload repeats until the expected number
        /// of bytes has arrived.
        /// </summary>
        private enum ParseState
        {
            STX1,
            STX2,
            Length1,
            Length2,
            ID1,
            ID2,
            Payload,
            ETX1,
            ETX2
        }

        #endregion

        #region Variables

        public const string TERMINATE_SERVER_GUID = "E6A16F4F-5A18-435b-98EE-5858FE6F8B69";
        /// <summary>
        /// Frame markers; sender and receiver must use the same four values, and CreatePacket and
        /// ReadPacket both use these constants.
        /// </summary>
        public const byte FRAME_PACKET_STX1 = 0xA0;
        public const byte FRAME_PACKET_STX2 = 0xAF;
        public const byte FRAME_PACKET_ETX1 = 0xE0;
        public const byte FRAME_PACKET_ETX2 = 0xEF;

        /// <summary>
        /// Parser state carried between ReadPacket calls, so bytes from two different streams must
        /// not be fed to the same instance.
        /// </summary>
        private ParseState _parseState = ParseState.STX1;
        private MemoryStream _payload = null;
        /// <summary>
        /// Holds the first length byte until the second arrives, so the two can be decoded
        /// together.
        /// </summary>
        private byte[] _pendingLength = new byte[2];
        /// <summary>
        /// Payload length from the header, excluding the two id bytes.
        /// </summary>
        private ushort _expectedLength = 0;

        #endregion

        #region Methods

        /// <summary>
        /// Feed received bytes one at a time. Returns null until the byte that completes a valid
        /// frame, then returns the id followed by the payload. Example: A0 AF 03 00, an id of two
        /// bytes, three payload bytes, then E0 EF returns a 5-byte array on the last byte. A wrong
        /// STX2, ETX1 or ETX2 drops the frame and returns to STX1, and the byte that broke it is
        /// not re-examined as a new STX1.
        /// </summary>
        public byte[] ReadPacket(byte data)
        {
            bool validPacket = false;

            switch (_parseState)
            {
                case ParseState.STX1:
                    {
                        // The stream is cleared on every byte while hunting for STX1, so no data
                        // from an earlier frame can leak into the next one.
                        this._payload = null; // throw away old data if any

                        if (FRAME_PACKET_STX1 == data)
                            this._parseState = ParseState.STX2;
                    }
                    break;
                case ParseState.STX2:
                    {
                        if (FRAME_PACKET_STX2 == data)
                            this._parseState = ParseState.Length1;
                        else
                        {
                            this._parseState = ParseState.STX1;
                            Logger.Instance.LogDebug("[PacketFrame] Missing STX2.");
                        }
                    }
                    break;
                case ParseState.Length1:
                    {
                        _pendingLength[0] = data;
                        this._parseState = ParseState.Length2;
                    }
                    break;
                case ParseState.Length2:
                    {
                        _pendingLength[1] = data;

                        // Decoded with BitConverter as unsigned, so it matches the bytes
                        // CreatePacket wrote with the same converter.
                        this._expectedLength = BitConverter.ToUInt16(_pendingLength, 0);
                        this._parseState = ParseState.ID1;
                    }
                    break;
                case ParseState.ID1:
                    {
                        // The stream starts with the two id bytes, so when the payload is complete
                        // its length is _expectedLength + 2.
                        if (this._payload == null)
                            this._payload = new MemoryStream();
                        else
                            this._payload.SetLength(0); // reset to start

                        this._payload.WriteByte(data);
                        this._parseState = ParseState.ID2;
                    }
                    break;
                case ParseState.ID2:
                    {
                        this._payload.WriteByte(data);

                        // A zero-length payload goes straight to the footer; otherwise ETX1 would
                        // be stored as payload data.
                        if (this._expectedLength > 0)
                            this._parseState = ParseState.Payload;
                        else
                            this._parseState = ParseState.ETX1;
                    }
                    break;
                case ParseState.Payload:
                    {
                        this._payload.WriteByte(data);

                        // Example: with _expectedLength 3, the state moves to ETX1 once the stream
                        // holds 5 bytes (id plus payload).
                        if (this._payload.Length == this._expectedLength + 2) // payload + id
                            this._parseState = ParseState.ETX1;
                    }
                    break;
                case ParseState.ETX1:
                    {
                        if (FRAME_PACKET_ETX1 == data)
                            this._parseState = ParseState.ETX2;
                        else
                        {
                            this._parseState = ParseState.STX1;
                            Logger.Instance.LogDebug("[PacketFrame] Missing ETX1.");
                        }
                    }
                    break;
                case ParseState.ETX2:
                    {
                        if (FRAME_PACKET_ETX2 == data)
                        {
                            validPacket = true;
                            this._parseState = ParseState.STX1;
                        }
                        else
                        {
                            this._parseState = ParseState.STX1;
                            Logger.Instance.LogDebug("[PacketFrame] Missing ETX2.");
                        }
                    }
                    break;
            } // end switch

            // ToArray returns a copy, so the caller's array stays intact when the stream is
            // cleared at the next STX1 byte.
            if (validPacket)
                return this._payload.ToArray();

            return null;
        }

        #endregion
    }

    #endregion

    # region PacketFrame

    /// <summary>
    /// PacketFrame utility methods.
    /// </summary>
    public partial class PacketFrame
    {
        #region Gets

        /// <summary>
        /// Each getter reads at index and advances it by the size it consumed, so a caller can read
        /// fields in sequence with one shared index. There are no bounds checks: too few bytes make
        /// the underlying call throw, and callers wrap their reads in try.
        /// </summary>
        public static byte GetByte(byte[] data, ref int index)
        {
            byte value = data[index];
            index += 1;      //one byte to go
            return value;
        }

        /// <summary>
        /// Reads a single byte; any non-zero value is true.
        /// </summary>
        public static bool GetBool(byte[] data, ref int index)
        {
            bool value = BitConverter.ToBoolean(data, index);
            index += 1;     //one byte to go
            return value;
        }

        /// <summary>
        /// Uses BitConverter's byte order, the same as the Write helpers and CreatePacket.
        /// </summary>
        public static short GetInt16(byte[] data, ref int index)
        {
            short value = BitConverter.ToInt16(data, index);
            index += 2;      // two bytes to go
            return value;
        }

        public static ushort GetUInt16(byte[] data, ref int index)
        {
            ushort value = BitConverter.ToUInt16(data, index);
            index += 2;      // two bytes to go
            return value;
        }

        public static int GetInt32(byte[] data, ref int index)
        {
            int value = BitConverter.ToInt32(data, index);
            index += 4;      // four bytes to go
            return value;
        }

        public static uint GetUInt32(byte[] data, ref int index)
        {
            uint value = BitConverter.ToUInt32(data, index);
            index += 4;      // four bytes to go
            return value;
        }

        public static long GetInt64(byte[] data, ref int index)
        {
            long value = BitConverter.ToInt64(data, index);
            index += 8;      // eight bytes to go
            return value;
        }

        public static ulong GetUInt64(byte[] data, ref int index)
        {
            ulong value = BitConverter.ToUInt64(data, index);
            index += 8;      // eigth bytes to go
            return value;
        }

        public static float GetFloat(byte[] data, ref int index)
        {
            float value = BitConverter.ToSingle(data, index);
            index += 4;      // four bytes to go
            return value;
        }

        public static double GetDouble(byte[] data, ref int index)
        {
            double value = BitConverter.ToDouble(data, index);
            index += 8;      // eigth bytes to go
            return value;
        }

        /// <summary>
        /// Reads a 2-byte unsigned length, then that many UTF-8 bytes. For example, length 3
        /// followed by three bytes returns a three-character ASCII string and advances index by 5.
        /// A zero length returns null rather than an empty string. If the data is too short, the
        /// error is logged and null is returned, and index may already have moved past the length
        /// field.
        /// </summary>
        public static string GetString(byte[] data, ref int index)
        {
            string value = null;

            try
            {
                ushort length = BitConverter.ToUInt16(data, index);

                index += 2;                             // length

                if (length != 0)
                    value = UTF8Encoding.UTF8.GetString(data, index, length);

                index += length;
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return value;
        }

        /// <summary>
        /// Reads 16 bytes at index. Unlike the other getters it leaves index unchanged, so a caller
        /// reading fields after a Guid must add 16 itself. On failure it logs and returns
        /// Guid.Empty.
        /// </summary>
        public static Guid GetGuid(byte[] data, ref int index)
        {
            Guid guid = Guid.Empty;

            try
            {
                byte[] guidData = new byte[16];
                Array.Copy(data, index, guidData, 0, 16);

                guid = new Guid(guidData);

                // destroy temp variable
                guidData = null;
            }
            catch (Exception exc)
            {
                Logger.Instance.LogFatal(exc);
            }

            return guid;
        }

        #endregion

        #region Writes

        /// <summary>
        /// A null stream is ignored, as in the other Write overloads.
        /// </summary>
        public static void Write(Stream stream, byte data)
        {
            if (stream == null)
                return;

            byte[] bytes = new byte[1];
            bytes[0] = data;

            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes a 2-byte length followed by the UTF-8 bytes. The length counts bytes, not
        /// characters. Null and empty strings both write only a zero length, which GetString reads
        /// back as null.
        /// </summary>
        public static void Write(Stream stream, string data)
        {
            if (stream == null)
                return;

            int length = 0;
            byte[] rawData = null;

            if (data != null && data.Length != 0)
            {
                rawData = UTF8Encoding.UTF8.GetBytes(data);
                length = rawData.Length;
            }

            byte[] rawLength = BitConverter.GetBytes((ushort)length);

            stream.Write(rawLength, 0, rawLength.Length);

            if (length != 0)
                stream.Write(rawData, 0, rawData.Length);
        }

        /// <summary>
        /// Writes raw bytes with no length prefix, unlike the string overload. Null or empty input
        /// writes nothing, so the reader must know the size from elsewhere, as with the 16-byte
        /// Guid.
        /// </summary>
        public static void Write(Stream stream, byte[] data)
        {
            if (stream == null || data == null || data.Length == 0)
                return;

            stream.Write(data, 0, data.Length);
        }

        #endregion
    }

    #endregion

    #region RTKRadioFrequencyListWrapper

    public partial class RTKRadioFrequencyListWrapper
    {
        public RTKRadioFrequencyListWrapper()
            : base()
        {
        }

        /// <summary>
        /// Stores the array reference exactly as given; the element type is not constrained.
        /// </summary>
        public RTKRadioFrequencyListWrapper(Array frequencies)
            : this()
        {
            this.Frequencies = frequencies;
        }

        public Array Frequencies { get; set; }
    }

    #endregion

    #region ErrorStatusWrapper

    public partial class ErrorStatusWrapper
    {
        public ErrorStatusWrapper()
            : base()
        {
        }

        /// <summary>
        /// Pairs an error status with its text so both travel together; either may be left at its
        /// default.
        /// </summary>
        public ErrorStatusWrapper(ActiveGNSS.ErrorStatus errorStatus, string errorString)
            : this()
        {
            this.ErrorStatus = errorStatus;
            this.ErrorString = errorString;
        }

        public ActiveGNSS.ErrorStatus ErrorStatus { get; set; }

        public string ErrorString { get; set; }
    }

    #endregion
}
