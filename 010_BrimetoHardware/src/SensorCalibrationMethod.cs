namespace Brimeto.Hardware
{
    /// <summary>
    /// Only the numeric values matter to DoSensorCalibration. Automatic passes no argument, and the
    /// other members map to fixed command-line words.
    /// </summary>
    public enum SensorCalibrationMethod
    {
        /// <summary>
        /// Perform calibration automatically.
        /// If a calibratioin exists, it will determine which is the best one to do.
        /// </summary>
        Automatic = 0,
        
        /// <summary>
        /// Initiate a fast calibration.
        /// </summary>
        Fast,
        
        /// <summary>
        /// Initiate a full calibration.
        /// </summary>
        Full,
        
        /// <summary>
        /// Perform calibration automatically.
        /// If a calibratioin exists, it will determine which is the best one to do.
        /// User is never shown menu options.
        /// </summary>
        AutomaticNoChoice
    }
}
