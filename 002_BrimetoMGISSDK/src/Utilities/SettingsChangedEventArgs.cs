/*
 * Carries the keys a settings write changed, copied into a read-only list so a handler cannot
 * alter what later handlers see; a null array throws.
 */
using System;
using System.Collections.Generic;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// Names the settings that changed.
    /// </summary>
    public class SettingsChangedEventArgs : EventArgs
    {
        public SettingsChangedEventArgs(params string[] changedKeys)
        {
            ChangedKeys = new List<string>(changedKeys).AsReadOnly();
        }

        public IList<string> ChangedKeys { get; private set; }
    }
}
