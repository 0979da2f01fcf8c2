/*
 * Reports a change to the receiver settings: the settings object, an integer of reason flags and
 * an error string. It implements ISettingsChange so it can be handled with other settings-change
 * types. The parameterless constructor leaves the settings and error null and the flags zero.
 */
using GNSSServerProxy.ActiveGNSS;

namespace GNSSServerProxy
{
    #region ReceiverSettingsChange

    public partial class ReceiverSettingsChange : ISettingsChange
    {
        public ReceiverSettingsChange()
            : base()
        {
            this.Settings = null;
            this.ChangeReasonFlags = 0;
            this.ErrorString = null;
        }

        /// <summary>
        /// Chains to the parameterless constructor, whose defaults are then overwritten by the
        /// arguments. Null settings or a null error string are stored as given.
        /// </summary>
        public ReceiverSettingsChange(ReceiverSettings settings, int changeReasonFlags, string errorString)
            : this()
        {
            this.Settings = settings;
            this.ChangeReasonFlags = changeReasonFlags;
            this.ErrorString = errorString;
        }

        public ReceiverSettings Settings { get; set; }

        public int ChangeReasonFlags { get; set; }

        public string ErrorString { get; set; }
    }

    # endregion
}
