using System;
using System.Globalization;
using System.Threading;
using Brimeto.MGISSDK.Utilities;
using Xunit;

namespace Brimeto.MGISSDK.Tests
{
    public class UnitConverterTests : IDisposable
    {
        private readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        public UnitConverterTests()
        {
            // Format writes with the current culture; fix it so the decimal point is '.'.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public void Dispose()
        {
            Thread.CurrentThread.CurrentCulture = _culture;
        }

        [Fact]
        public void DistancesFormatInMetricAndUsSurveyFeetAndParseBack()
        {
            // The metric system picks the unit by size, with two significant figures; a fixed
            // unit keeps its own and a fixed number of decimals.
            Assert.Equal("1.2 km", DistanceConverter.Format(1234.5, UnitSystem.Metric));
            Assert.Equal("46 cm", DistanceConverter.Format(0.456, UnitSystem.Metric));
            Assert.Equal("6.56 sft", DistanceConverter.Format(2.0, DistanceUnits.USSurveyFeet, 2));

            // A unit in the text wins over the default unit; without one the default applies.
            Assert.Equal(2.0, DistanceConverter.Parse("6.5616733 sft", DistanceUnits.Meters, CultureInfo.InvariantCulture), 5);
            Assert.Equal(0.3048, DistanceConverter.Parse("1", DistanceUnits.Feet, CultureInfo.InvariantCulture), 6);
        }

        [Fact]
        public void DistanceParseGivesNaNForBadNumberOrUnknownUnit()
        {
            Assert.True(double.IsNaN(DistanceConverter.Parse("abc", DistanceUnits.Meters, CultureInfo.InvariantCulture)));
            Assert.True(double.IsNaN(DistanceConverter.Parse("12 furlongs", DistanceUnits.Meters, CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void LatitudeFormatsAsDmsWithHemisphereAndParsesBack()
        {
            double latitude = -(45 + 30 / 60.0 + 15.25 / 3600) * Math.PI / 180;

            string text = LatitudeConverter.Format(latitude, AngleConverter.AngleFormatOption.Seconds, 2, true, true);

            Assert.Equal("45\u00B0 30' 15.25\"S", text);
            Assert.Equal(latitude, LatitudeConverter.Parse(text, AngleUnits.Degrees, CultureInfo.InvariantCulture), 10);
            // A plain number is read in the default units and stays north without a letter.
            Assert.Equal(Math.PI / 4, LatitudeConverter.Parse("45", AngleUnits.Degrees, CultureInfo.InvariantCulture), 10);
        }

        [Fact]
        public void AngleParseGivesNaNForMisplacedHemisphereOrBadText()
        {
            Assert.True(double.IsNaN(LatitudeConverter.Parse("12N30", AngleUnits.Degrees, CultureInfo.InvariantCulture)));
            Assert.True(double.IsNaN(LongitudeConverter.Parse("east", AngleUnits.Degrees, CultureInfo.InvariantCulture)));
            Assert.True(double.IsNaN(AngleConverter.Parse("12'30\u00B0", AngleUnits.Degrees, CultureInfo.InvariantCulture)));
        }

        [Fact]
        public void LongitudeWrapsPastTheDateLineBeforeFormatting()
        {
            // 190 degrees east is 170 degrees west.
            Assert.Equal("170.000000\u00B0W", LongitudeConverter.Format(190 * Math.PI / 180, AngleConverter.AngleFormatOption.DecimalDegrees, 6, true, false));
        }
    }
}
