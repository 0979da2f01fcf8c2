namespace Brimeto.MGISSDK.Data.Common
{
    /// <summary>
    /// External corrections: the datum (a coordinate system name) the corrections are given in.
    /// </summary>
    public class ExternalConfiguration
    {
        public string CorrectionDatum { get; set; }
    }
}
