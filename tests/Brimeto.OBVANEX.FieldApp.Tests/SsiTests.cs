/*
 * Starts the host, builds a driver manager from SsiPositionSource's ISV details and starts it,
 * then checks that the licence is refused: a licence error is flagged, no driver names are listed,
 * selecting any driver throws DriverException and no mock driver ends up selected.
 */
using Brimeto.OBVANEX.FieldApp.Common;
using Brimeto.Ssi;
using Brimeto.Ssi.DriverManagement.Android;
using Xunit;

namespace Brimeto.OBVANEX.FieldApp.Tests
{
    public class SsiTests
    {
        [Fact]
        public void DriverManagerRefusesTheAppsLicenceSoNoDriverIsOffered()
        {
            Host.Start();
            var driverManager = new DriverManager(SsiPositionSource.IsvDetails);
            SsiPositionSource.Initialize(driverManager);

            driverManager.Start();

            Assert.True(SsiPositionSource.LicenseError);
            Assert.Empty(SsiPositionSource.Instance.GetDriverNames());
            Assert.Throws<DriverException>(() => SsiPositionSource.Instance.SelectDriver("Any driver"));
            Assert.False(SsiPositionSource.Instance.IsMockDriverSelected);
        }
    }
}
