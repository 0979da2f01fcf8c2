using System;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// A spell of work in a job; photos taken in it carry its ID.
    /// </summary>
    public class Session
    {
        public Session()
        {
            ID = Guid.NewGuid();
        }

        public Guid ID { get; private set; }
    }
}
