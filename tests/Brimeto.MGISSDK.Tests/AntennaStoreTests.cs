/*
 * Checks that AntennaStore reads antenna definitions, measurement methods and receiver antenna
 * lists from antenna.ini and receiverantenna.ini. It also checks that AntennaHeightHandler
 * corrects a slant height with a configured method. xUnit builds a new instance for each test, so
 * every test gets its own temporary folder, written by the constructor and pointed to by the
 * static ConfigurationFolder. Dispose clears that setting and deletes the folder. One test also
 * switches on the static CacheConfigurationData flag and turns it off again in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class AntennaStoreTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "mgissdk-antenna-" + Guid.NewGuid().ToString("N"));

        public AntennaStoreTests()
        {
            Directory.CreateDirectory(_folder);
            // Zephyr (F0) has two measurement methods; GeoXH (F1) has none and is internal.
            File.WriteAllLines(Path.Combine(_folder, "antenna.ini"), new[]
            {
                "[Zephyr]",
                "Name=Zephyr Model 2",
                "CharCode=F0",
                "MeasMethod1=0.1,0.05,0.02,\"Bottom of mount\"",
                "MeasMethod2=0.1,0.0,0.0,\"Top of notch\"",
                "[GeoXH]",
                "Name=GeoXH internal",
                "CharCode=F1",
                "Internal=1",
                "[Mapping]",
                "Ant1=Zephyr,Z",
                "Ant2=GeoXH,G",
            });
            // The first line starts with ';' and names [R10]; R10 is still expected to list
            // exactly the two antennas below it, and R2 only GeoXH.
            File.WriteAllLines(Path.Combine(_folder, "receiverantenna.ini"), new[] { "; [R10] lists two antennas", "[R10]", "Ant1=Zephyr", "Ant2=GeoXH", "[R2]", "Ant1=GeoXH" });
            AntennaStore.ConfigurationFolder = _folder;
        }

        public void Dispose()
        {
            AntennaStore.ConfigurationFolder = string.Empty;
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ReceiverAntennasAndMethodsComeFromTheIniFiles()
        {
            var store = new AntennaStore();

            var antennas = store.GetAntennaDefinitionsForReceiver("R10");

            Assert.Equal(2, antennas.Count);
            Assert.Equal("Zephyr Model 2", antennas[0].DisplayName);
            Assert.Equal("F0", antennas[0].CharCode);
            // MeasMethod1 answers to code "0".
            MeasurementMethod method = store.GetMeasurementMethod("F0", "0").Value;
            Assert.Equal("Bottom of mount", method.Name);
            Assert.True(store.GetAntennaDefinition("F1").Value.Internal);
        }

        [Fact]
        public void MappingListCachedListsAndMethodCodesKeepToTheirOwnEntries()
        {
            // [Mapping] comes after the antenna sections and its names carry a comma.
            Assert.Equal(new[] { "F0", "F1" }, new AntennaStore().GetAntennaDefinitionsForReceiver(null).Select(a => a.CharCode));
            // Codes are matched whole, and a method code counts the antenna's methods from 0.
            Assert.Null(new AntennaStore().GetAntennaDefinition("F"));
            Assert.Null(new AntennaStore().GetMeasurementMethod("F", "0"));
            Assert.Equal("Top of notch", new AntennaStore().GetMeasurementMethod("F0", "1").Value.Name);

            // The flag is static, so the finally block resets it for the other tests.
            AntennaStore.CacheConfigurationData = true;
            try
            {
                var store = new AntennaStore();
                // The cached store must give the same answers as the uncached stores above.
                Assert.Equal(2, store.GetAntennaDefinitionsForReceiver("R10").Count);
                Assert.Equal("Top of notch", store.GetMeasurementMethod("F0", "1").Value.Name);
                // A cached antenna without methods has none to give.
                Assert.Null(store.GetMeasurementMethod("F1", "0"));
                Assert.Equal("F1", store.GetAntennaDefinitionsForReceiver("R2").Single().CharCode);
            }
            finally
            {
                AntennaStore.CacheConfigurationData = false;
            }
        }

        [Fact]
        public void HeightHandlerCorrectsTheSlantMeasurementWithTheMethod()
        {
            // With F0 and method "0" the expected height is sqrt(1.52² − 0.1²) + 0.05 =
            // sqrt(2.3004) + 0.05, about 1.5667, checked to 10 decimals.
            var handler = new AntennaHeightHandler { UseConfiguredAntennaType = true, AntennaType = "F0", MeasurementMethod = "0", AntennaHeight = 1.5 };

            // Slant 1.5 + 0.02 tape against a 0.1 radial, plus the 0.05 vertical offset.
            Assert.Equal(Math.Sqrt(1.52 * 1.52 - 0.01) + 0.05, handler.GetActualAntennaHeight(), 10);
        }

        [Fact]
        public void UnknownAntennaOrReceiverGivesNothingAndHeightStaysMeasured()
        {
            var store = new AntennaStore();

            Assert.Null(store.GetAntennaDefinition("ZZ"));
            Assert.Null(store.GetMeasurementMethod("ZZ", "0"));
            // F0 has only methods "0" and "1", so "7" finds nothing.
            Assert.Null(store.GetMeasurementMethod("F0", "7"));
            Assert.Empty(store.GetAntennaDefinitionsForReceiver("R99"));
            var handler = new AntennaHeightHandler { UseConfiguredAntennaType = true, AntennaType = "ZZ", MeasurementMethod = "0", AntennaHeight = 1.5 };
            // With no definition for ZZ, the measured 1.5 comes back unchanged.
            Assert.Equal(1.5, handler.GetActualAntennaHeight());
        }
    }
}
