using Brimeto.OBVANEX.FieldApp.Common;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    public class DeviceMetadataTests
    {
        public DeviceMetadataTests()
        {
            Host.Start();
        }

        [Fact]
        public void KeepsModelsAndUsefulDeviceNames()
        {
            var metadata = new DeviceMetadata(null);
            string value;

            Assert.False(metadata.TryGetValue("00:11:22:33:44:55", out value));
            Assert.True(metadata.TrySetValue("00:11:22:33:44:55", "PUCK-L1"));
            Assert.True(metadata.TrySetValue("00:11:22:33:44:55", "PUCK-L1L2"));
            Assert.True(metadata.TryGetValue("00:11:22:33:44:55", out value));
            Assert.Equal("PUCK-L1L2", value);

            // A name that only repeats the identifier, or is empty, is not kept.
            Assert.False(metadata.TrySetDeviceNameValue("puck-a", "puck-a"));
            Assert.False(metadata.TrySetDeviceNameValue("puck-a", ""));
            Assert.False(metadata.TryGetDeviceNameValue("puck-a", out value));

            // Colons near the start mark an address-like name: they are dropped before the
            // comparison, so the bare address becomes the name.
            Assert.True(metadata.TrySetDeviceNameValue("00:11:22:33:44:55", "00:11:22:33:44:55"));
            Assert.True(metadata.TryGetDeviceNameValue("00:11:22:33:44:55", out value));
            Assert.Equal("001122334455", value);
            Assert.True(metadata.TrySetDeviceNameValue("00:11:22:33:44:55", "Puck 12:30"));
            Assert.True(metadata.TryGetDeviceNameValue("00:11:22:33:44:55", out value));
            Assert.Equal("Puck 12:30", value);
        }
    }
}
