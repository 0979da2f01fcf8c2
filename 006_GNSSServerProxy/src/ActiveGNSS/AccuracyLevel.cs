namespace GNSSServerProxy.ActiveGNSS
{
    /// <summary>
    /// Global enumeration list defining accuracy levels - GNSS Driver => comms
    /// </summary>
    public enum AccuracyLevel
    {
        /// <summary>
        /// Values are implicit from 0, in order of increasing accuracy; inserting a member moves
        /// every value after it.
        /// </summary>
        AccuracyLevel_Unknown, 
        AccuracyLevel_Metre, 
        AccuracyLevel_Submetre, 
        AccuracyLevel_Decimetre, 
        AccuracyLevel_Centimetre
    }

}
