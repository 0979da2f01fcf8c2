/*
 * Holds a completed amount and a total as doubles, set by the constructor and changeable later.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class JobProgressRatio
    {
        public double Completed { get; set; }

        public double Total { get; set; }

        public JobProgressRatio(double completed, double total)
        {
            Completed = completed;
            Total = total;
        }
    }
}
