namespace Brimeto.MGISSDK.Positions
{
    /// <summary>
    /// Accuracy of a collected geometry in meters: the average and the worst of its positions; null when unknown.
    /// </summary>
    public class EstimatedAccuracy
    {
        public double? AverageHorizontal { get; set; }
        public double? AverageVertical { get; set; }
        public double? WorstHorizontal { get; set; }
        public double? WorstVertical { get; set; }
    }
}
