/*
 * Round-trip checks between two converters. An object of the receiver's types (the Real alias)
 * goes through the server converter's ToPacket. The packet is then fed byte by byte through a
 * PacketFrame to recover the ID and payload. The client converter parses that into the same-named
 * types of the Fake alias, and their fields are compared. The last test runs the client converter
 * in both directions.
 */
using GNSSServerProxy;
using Xunit;
using Fake = GNSSServerProxy.ActiveGNSS;
using Real = Interop.ActiveGNSS;
using ServerConverter = GNSSServer.GNSSPacketConverter;
using ClientConverter = GNSSServerProxy.ActiveGNSS.GNSSPacketConverter;

namespace GNSSServer.Tests
{
    /// <summary>
    /// What the server writes (005's converter, from the receiver's objects) must read back the
    /// same in the client library's readers (realtime settings go both ways in ServerTests).
    /// </summary>
    public class ConverterTests
    {
        /// <summary>
        /// The packet data as the receiving side hands it to the readers: the ID and the payload.
        /// </summary>
        static byte[] Unframe(byte[] packet)
        {
            PacketFrame frame = new PacketFrame();
            byte[] data = null;
            foreach (byte b in packet)
                data = frame.ReadPacket(b) ?? data;
            Assert.NotNull(data);
            return data;
        }

        [Fact]
        public void ServerCorrectionCollectionReadsBack()
        {
            // PercentageCorrected is not 5 of 7 (that gives 71.43), so its check shows the value
            // is carried as given rather than recomputed from the counts.
            Real.RTCCorrectionCollection corrections = new Real.RTCCorrectionCollection { InUseCount = 7, CorrectedInUseCount = 5, PercentageCorrected = 71.5 };
            corrections.Add(new Real.RTCCorrectionEntry { SatelliteNumber = 12, PseudoRangeCorrection = -1.25, CorrectionAge = 3.0 });
            // Satellite 140 is above 127, the top of a signed byte, so a reader that narrowed the
            // number that way would fail the check on read[1].
            corrections.Add(new Real.RTCCorrectionEntry { SatelliteNumber = 140, PseudoRangeCorrection = 0.5, CorrectionAge = 4.0 });

            Fake.RTCCorrectionCollection read = ClientConverter.ToFakeRTCCorrectionCollection(Unframe(ServerConverter.ToPacket(corrections)));

            Assert.Equal(7, read.InUseCount);
            Assert.Equal(5, read.CorrectedInUseCount);
            Assert.Equal(71.5, read.PercentageCorrected);
            Assert.Equal(2, read.Count);
            // Only the second entry is checked, which also shows that entries come back in the
            // order they were added.
            Assert.Equal(140, read[1].SatelliteNumber);
            Assert.Equal(0.5, read[1].PseudoRangeCorrection);
            Assert.Equal(4.0, read[1].CorrectionAge);
        }

        [Fact]
        public void ServerOmniSTARStatusReadsBack()
        {
            Real.RTCStatusOmniSTAR status = new Real.RTCStatusOmniSTAR
            {
                Frequency = 1557.8615, DataRate = 1200, UserID = 4711, FirmwareVersion = 1.5,
                DeactivationDay = 28, DeactivationMonth = 2, DeactivationYear = 2027, ElapsedActivationTime = 3600
            };

            Fake.RTCStatusOmniSTAR read = ClientConverter.ToFakeRTCSatelliteStatus(Unframe(ServerConverter.ToPacket(status)));

            Assert.Equal(1557.8615, read.Frequency);
            Assert.Equal(4711, read.UserID);
            // Day, month and year get different values and are checked one by one, so a swap of
            // any two fields would show.
            Assert.Equal(28, read.DeactivationDay);
            Assert.Equal(2, read.DeactivationMonth);
            Assert.Equal(2027, read.DeactivationYear);
            Assert.Equal(3600, read.ElapsedActivationTime);
        }

        [Fact]
        public void ServerITRFEpochStatusReadsBack()
        {
            Real.RTCStatusITRFEpoch status = new Real.RTCStatusITRFEpoch { FrameFlag = 2, Epoch = 2020, TectonicPlate = 3, VelocityX = 0.01, VelocityY = -0.02, VelocityZ = 0.003 };

            Fake.RTCStatusITRFEpoch read = ClientConverter.ToFakeRTCStatusITRFEpoch(Unframe(ServerConverter.ToPacket(status)));

            Assert.Equal(2, read.FrameFlag);
            Assert.Equal(2020, read.Epoch);
            Assert.Equal(3, read.TectonicPlate);
            Assert.Equal(0.01, read.VelocityX);
            Assert.Equal(-0.02, read.VelocityY);
            Assert.Equal(0.003, read.VelocityZ);
        }

        [Fact]
        public void EmptyFrequencyListReadsBackEmpty()
        {
            // An empty array is written and read by the client converter alone. Assert.Empty fails
            // on null as well as on a non-empty list, so the reader must hand back an empty
            // collection.
            RTKRadioFrequencyListWrapper read = ClientConverter.ToFakeRTCRTKRadioFrequencyList(Unframe(ClientConverter.ToPacket(new RTKRadioFrequencyListWrapper(new double[0]))));

            Assert.Empty(read.Frequencies);
        }
    }
}
