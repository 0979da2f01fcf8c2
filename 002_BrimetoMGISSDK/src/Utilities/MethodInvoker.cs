using System;

namespace Brimeto.MGISSDK.Utilities {
    /// <summary>
    /// Delegate definition to use for invoking methods.
    /// </summary>
    public delegate void MethodInvoker();
}
