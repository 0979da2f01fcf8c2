/*
 * Names what the app can fill an automatic attribute with, such as times, device details, the last
 * user, accuracy estimates, geometry measures and GNSS correction details.
 */
namespace Brimeto.MGISSDK.Data.FieldActions
{
    /// <summary>
    /// What the app fills an automatic attribute with.
    /// </summary>
    public enum AutoFieldType
    {
        /// <summary>
        /// None comes first, so it is 0 and the default of an unset field; each later member's
        /// number follows its position, so inserting one shifts those below.
        /// </summary>
        None,
        CreatedDateTimeLocal,
        CreatedDateTimeUtc,
        DateTimeSystemCurrentLocal,
        DateTimeSystemCurrentUTC,
        DeviceId,
        DeviceType,
        LastEnteredUser,
        EstimatedAverageAccuracy5cm,
        EstimatedAverageAccuracy10cm,
        EstimatedAverageAccuracy20cm,
        EstimatedAverageAccuracy30cm,
        GeometryAreaMetric,
        GeometryAreaMetricSquareKilometers,
        GeometryAreaMetricSquareMeter,
        GeometryAreaUSSurvey,
        GeometryLengthMetric,
        GeometryLengthMetricCenti,
        GeometryLengthUSFoot,
        GeometryLengthUSSurvey,
        GeometryCapture,
        GNSSCorrectionStatus,
        RealtimeCorrectionSource,
        HDOP,
        PDOP
    }
}
