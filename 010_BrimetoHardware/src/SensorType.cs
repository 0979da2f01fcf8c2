namespace Brimeto.Hardware
{
    //------------------------------------------------------------------------------
    public enum SensorType
    {
        /// <summary>
        /// Reports all 3 axes of magnetic declination readings.
        /// Units are uT per axis
        /// </summary>
        MagneticField = 0x00000002,

        /// <summary>
        /// Reports all 3 axes of rotation speed readings.
        /// Units are rad/s for each axis.
        /// </summary>
        Gyroscope = 0x00000004,

        /// <summary>
        /// Reports all 3 axes of acceleration readings.
        /// Units are m/s^2 for each axis.
        /// </summary>
        Accelerometer = 0x00000001,

        /// <summary>
        /// Reports a vector representing device orientation.
        /// X*sin(\theta/2), Y*sin(\theta/2), Z*sin(\theta/2), cos(\theta/2) 
        /// where [X,Y,Z] is a unit vector representing the axis of rotation
        /// and \theta indicates amount of rotation in radians.
        /// </summary>
        RotationVector = 0x0000000B,

        /// <summary>
        /// Reports all 3 axes of raw magnetic declination readings.
        /// Units are uT per axis
        /// </summary>
        RawMagneticField = 0x000000F0,

        /// <summary>
        /// Reports all 3 axes of raw rotation speed readings.
        /// Units are rad/s for each axis.
        /// </summary>
        RawGyroscope = 0x000000F1,
        
        /// <summary>
        /// Reports all 3 axes of raw acceleration readings.
        /// Units are m/s^2 for each axis.
        /// </summary>
        RawAccelerometer = 0x000000F2,

        /// <summary>
        /// Reports the distance from the laser to the target if
        /// this functionality is available (determined via querying
        /// the default range sensor).
        /// </summary>
        Range = 0x000000F3,

        /// <summary>
        /// Reports the magnetic dip for the currently set location.
        /// </summary>
        MagneticDip = 0x000000F4,

        /// <summary>
        /// All specifier. Not a sensor implementation.
        /// </summary>
        All = -1
    }
}
