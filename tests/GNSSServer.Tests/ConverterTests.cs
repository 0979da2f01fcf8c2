using GNSSServerProxy;
using Xunit;
using Fake = GNSSServerProxy.ActiveGNSS;
using Real = Interop.ActiveGNSS;
using ServerConverter = GNSSServer.GNSSPacketConverter;
using ClientConverter = GNSSServerProxy.ActiveGNSS.GNSSPacketConverter;

namespace GNSSServer.Tests
{
    /// <summary>
    /// What the server writes (005's converter, from the receiver's objects) and what the client
    /// library writes must read back the same in the client library's readers.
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
            Real.RTCCorrectionCollection corrections = new Real.RTCCorrectionCollection { InUseCount = 7, CorrectedInUseCount = 5, PercentageCorrected = 71.5 };
            corrections.Add(new Real.RTCCorrectionEntry { SatelliteNumber = 12, PseudoRangeCorrection = -1.25, CorrectionAge = 3.0 });
            corrections.Add(new Real.RTCCorrectionEntry { SatelliteNumber = 140, PseudoRangeCorrection = 0.5, CorrectionAge = 4.0 });

            Fake.RTCCorrectionCollection read = ClientConverter.ToFakeRTCCorrectionCollection(Unframe(ServerConverter.ToPacket(corrections)));

            Assert.Equal(7, read.InUseCount);
            Assert.Equal(5, read.CorrectedInUseCount);
            Assert.Equal(71.5, read.PercentageCorrected);
            Assert.Equal(2, read.Count);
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
        public void ServerRealtimeSettingsReadBack()
        {
            Real.RealtimeSettings settings = new Real.RealtimeSettingsClass();
            settings.RTCSettings.Source = Real.RTCSourceType.RTCSourceType_SerialPort;
            settings.InternetSettings = new Real.RTCSettingsInternetClass { URL = "localhost", Port = 40000, ServerDetails = "MOUNT", ServerType = Real.InternetSourceType.InternetSourceType_NTRIP, UserID = "user", Password = "secret" };
            settings.OmniSTARSettings = new Real.RTCSettingsOmniSTARClass { ServiceType = Real.OmniSTARServiceType.OmniSTARServiceType_HP, Frequency = 1557.8615, DataRate = 1200 };
            settings.SBASSettings = new Real.RTCSettingsSBASClass { AllowTestMode = true };
            settings.RTKRadioSettings = new Real.RTCSettingsRTKRadioClass { RTKMode = Real.RTKRadioModeType.RTKRadioModeType_Roving, StationID = 17, EnableRTKRadio = true, RTKRadioChannelID = 3 };
            settings.ITRFEpochSettings = new Real.RTCSettingsITRFEpochClass { FrameFlag = 1, Epoch = 2005, TectonicPlate = 0, ApplyFlag = 1 };

            Fake.RealtimeSettings read = ClientConverter.ToRealtimeSettings(Unframe(ServerConverter.ToPacket(settings)));

            Assert.Equal(Fake.RTCSourceType.RTCSourceType_SerialPort, read.RTCSettings.Source);
            Assert.Equal("localhost", read.InternetSettings.URL);
            Assert.Equal(40000, read.InternetSettings.Port);
            Assert.Equal("secret", read.InternetSettings.Password);
            Assert.Equal(Fake.OmniSTARServiceType.OmniSTARServiceType_HP, read.OmniSTARSettings.ServiceType);
            Assert.Equal(1200, read.OmniSTARSettings.DataRate);
            Assert.True(read.SBASSettings.AllowTestMode);
            Assert.Equal(Fake.RTKRadioModeType.RTKRadioModeType_Roving, read.RTKRadioSettings.RTKMode);
            Assert.Equal(17, read.RTKRadioSettings.StationID);
            Assert.True(read.RTKRadioSettings.EnableRTKRadio);
            Assert.Equal(3, read.RTKRadioSettings.RTKRadioChannelID);
            Assert.Equal(2005, read.ITRFEpochSettings.Epoch);
            Assert.Equal(1, read.ITRFEpochSettings.ApplyFlag);
        }

        [Fact]
        public void ClientRealtimeSettingsRoundTrip()
        {
            Fake.RealtimeSettings settings = new Fake.RealtimeSettings();
            settings.OmniSTARSettings = new Fake.RTCSettingsOmniSTAR { ServiceType = Fake.OmniSTARServiceType.OmniSTARServiceType_XP, Frequency = 1545.5, DataRate = 600 };
            settings.RTKRadioSettings = new Fake.RTCSettingsRTKRadio { RTKFlags = Fake.RTKRadioFlagType.RTKRadioFlagType_UseCMRFromStationOnly, StationID = 250, EnableRTKRadio = true, RTKRadioChannelID = 5 };
            settings.ITRFEpochSettings = new Fake.RTCSettingsITRFEpoch(2, 2010, 0, 1);

            Fake.RealtimeSettings read = ClientConverter.ToRealtimeSettings(Unframe(ClientConverter.ToPacket(settings)));

            Assert.Equal(Fake.OmniSTARServiceType.OmniSTARServiceType_XP, read.OmniSTARSettings.ServiceType);
            Assert.Equal(1545.5, read.OmniSTARSettings.Frequency);
            Assert.Equal(600, read.OmniSTARSettings.DataRate);
            Assert.Equal(Fake.RTKRadioFlagType.RTKRadioFlagType_UseCMRFromStationOnly, read.RTKRadioSettings.RTKFlags);
            Assert.Equal(250, read.RTKRadioSettings.StationID);
            Assert.True(read.RTKRadioSettings.EnableRTKRadio);
            Assert.Equal(5, read.RTKRadioSettings.RTKRadioChannelID);
            Assert.Equal(2, read.ITRFEpochSettings.FrameFlag);
            Assert.Equal(2010, read.ITRFEpochSettings.Epoch);
            Assert.Equal(1, read.ITRFEpochSettings.ApplyFlag);
        }
    }
}
