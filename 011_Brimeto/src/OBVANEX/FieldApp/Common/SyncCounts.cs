/*
 * Holds two entity counts that are set together through the constructor and are read-only from
 * outside; the parameterless constructor leaves both at zero.
 */
namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class SyncCounts
    {
        public SyncCounts()
        {
        }

        public SyncCounts(int currentJobEntityCount, int unsentEntityCount)
        {
            CurrentJobEntityCount = currentJobEntityCount;
            UnsentEntityCount = unsentEntityCount;
        }

        public int CurrentJobEntityCount { get; private set; }
        public int UnsentEntityCount { get; private set; }
    }
}
