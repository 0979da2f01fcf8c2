using System;

namespace Brimeto.MGISSDK.Data.Field
{
    /// <summary>
    /// Event data carrying one object, such as the project or job just opened.
    /// </summary>
    public class ObjectEventArgs : EventArgs
    {
        public ObjectEventArgs(object obj)
        {
            Object = obj;
        }

        public object Object { get; private set; }
    }
}
