/*
 * Tests how SettingsManager picks an antenna for a receiver, and that antenna display names follow
 * the UI language. Host.Start runs in the constructor, so it runs before every test. Each settings
 * object gets its own MemorySettingsStore.
 */
using System.Globalization;
using System.Linq;
using System.Threading;
using Brimeto.OBVANEX.FieldApp.Common;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    public class AntennaTests
    {
        public AntennaTests()
        {
            Host.Start();
        }

        static SettingsManager Configured(string antennaType, string method)
        {
            var settings = new SettingsManager(new MemorySettingsStore());
            settings.AntennaTypeCode = antennaType;
            settings.MeasurementMethodCode = method;
            return settings;
        }

        [Fact]
        public void ReceiverGetsItsDefaultAntennaUnlessTheConfiguredOneFits()
        {
            // An antenna of another receiver is replaced by this receiver's first ("E", no internal
            // antenna, likewise: PuckTests); one of this receiver's is kept with its method.
            var settings = Configured("PB", "1");
            // "PB" does not belong to PUCK-L1, so the receiver's first antenna "PA" replaces it
            // and the method drops back to "0".
            settings.ConfigureDefaultAntennaSettings("PUCK-L1");
            Assert.Equal("PA", settings.AntennaTypeCode);
            Assert.Equal("0", settings.MeasurementMethodCode);
            settings = Configured("PA", "1");
            // "PA" fits PUCK-L1, so both the antenna and the configured method "1" are kept.
            settings.ConfigureDefaultAntennaSettings("PUCK-L1");
            Assert.Equal("PA", settings.AntennaTypeCode);
            Assert.Equal("1", settings.MeasurementMethodCode);

            // A receiver the table doesn't know leaves the settings alone.
            settings = Configured("E", "0");
            settings.ConfigureDefaultAntennaSettings("Unknown receiver");
            Assert.Equal("E", settings.AntennaTypeCode);
            // For a receiver the table doesn't know, its name is used as its key, and null gives
            // an empty key.
            Assert.Equal("Unknown receiver", settings.AntennaStore.GetReceiverAntennaIniKey("Unknown receiver"));
            Assert.Equal("", settings.AntennaStore.GetReceiverAntennaIniKey(null));
        }

        [Fact]
        public void AntennaNamesFollowTheLanguage()
        {
            var culture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
                // Single requires the "Default" receiver to have exactly one antenna definition.
                var german = new TerraFlexAntennaStore().GetAntennaDefinitionsForReceiver("Default").Single();
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                var plain = new TerraFlexAntennaStore().GetAntennaDefinitionsForReceiver("Default").Single();

                Assert.Equal("Externe Antenne", german.DisplayName);
                Assert.Equal("External antenna", plain.DisplayName);
                // Only DisplayName is localized; the CharCode is the same in every language.
                Assert.Equal(plain.CharCode, german.CharCode);
            }
            finally
            {
                // The UI culture belongs to the thread running other tests, so it is restored even
                // when an assertion fails.
                Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
