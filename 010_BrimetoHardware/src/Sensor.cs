using System;

namespace Brimeto.Hardware
{
    /// <summary>
    /// Sensor event 
    /// </summary>
    public class SensorEvent
    {
        /// <summary>
        /// accuracy of the sensor event
        /// </summary>
        public int Accuracy;
        /// <summary>
        /// Sensor producing the event.
        /// </summary>
        public Sensor Sensor;
        /// <summary>
        /// timestamp in milliseconds
        /// </summary>
        public Int64 Timestamp;
        /// <summary>
        /// event data
        /// </summary>
        public float [] Values;
    }


    /// <summary>
    /// Sensor Base Class
    /// </summary>
    public abstract class Sensor
    {
        /// <summary>
        /// The maximum range of the sensor in the Sensor's units.
        /// </summary>
        public abstract float MaximumRange { get; }

        /// <summary>
        /// The minimum delay allowed between two events in microseconds or
        /// Zero if this sensor only returns a value when the data it's measuring
        /// changes.
        /// </summary>
        public abstract int MinDelay { get;  }

        /// <summary>
        /// The name of this sensor.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// The power in milliAmps needed for this sensor.
        /// </summary>
        public abstract float Power { get; }
        
        /// <summary>
        /// The resolution of this sensor.
        /// </summary>
        public abstract float Resolution { get; }

        /// <summary>
        /// The <see cref="SensorType"/> of this sensor.
        /// </summary>
        public abstract SensorType Type { get; }

        /// <summary>
        /// The vendor of this sensor.
        /// </summary>
        public abstract string Vendor { get; }
        /// <summary>
        /// The version number of this sensor's driver.
        /// </summary> 
        public abstract int Version { get; }

        /// <summary>
        /// Manufacturer unique serial number of the sensor.
        /// </summary>
        public abstract string SerialNumber { get; }
    }
}
