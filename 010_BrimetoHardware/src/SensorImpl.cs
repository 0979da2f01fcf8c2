using System;
using System.Runtime.InteropServices;

namespace Brimeto.Hardware
{
    /// <summary>
    /// Implementation of the <see cref="Sensor"/> Abstract Class
    /// </summary>
    internal class SensorImpl : Sensor
    {
	
        /// <summary>
        /// Sensor Index
        /// </summary>
        public int SensorIndex { get { return m_SensorProps.index; } }

        /// <summary>
        /// Sensor Mask;
        /// </summary>
        public UInt32 SensorMask { get { return m_SensorProps.mask; } }

        /// <summary>
        /// Sensor Property Index
        /// </summary>
	    protected int m_SensorPropIndex;

        /// <summary>
        /// Returns a pointer to the native properties for the given index. The contents are copied
        /// out at once and the pointer is not kept.
        /// </summary>
        [DllImport("SensorShared.dll")]
        static extern IntPtr ClientGetSensorProperties(int index);

        /// <summary>
        /// The instance of the internal sensor properties structure.
        /// </summary>
        /// <remarks>This structure is not publicy exposed.</remarks>
        private SENSOR_PROPERTIES m_SensorProps;

        /// <summary>
        /// The internal sensor properties structure.
        /// Defined to the same structure that is used in the native implementation.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	    private struct SENSOR_PROPERTIES
	    {
		    /// <summary>
            /// The maximum range of the sensor in the Sensor's units.
            /// </summary>
            public float maximum_range;

		    /// <summary>
            /// The minimum delay allowed between two events in microseconds or
		    /// Zero if this sensor only returns a value when the data it's measuring
		    /// changes.
		    /// </summary>
            public Int32 min_delay;
            /// <summary>
            /// The name of this sensor.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string name;

            /// <summary>
            /// The power in milliAmps needed for this sensor.
            /// </summary>
            public float power;

            /// <summary>
            /// The resolution of this sensor.
            /// </summary>
            public float resolution;

		    /// <summary>
            /// The vendor of this sensor.
            /// </summary>
		    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string vendor;

		    /// <summary>
		    /// The version number of this sensor's driver.
		    /// </summary>
		    public Int32 version;

		    /// <summary>
            /// The type of this sensor represented as an int. 
		    /// </summary>
		    public int sensor_type;

            /// <summary>
            /// client sensor mask set for this sensor.
            /// </summary>
            public UInt32 mask;

            /// <summary>
            /// index to identify this sensor in the sensor list.
            /// </summary>
            public Int32 index;

            /// <summary>
            /// Manufacturer unique serial number of the sensor.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string serial_number;
	    };


        /// <summary>
        /// Returns a string representation of this sensor
        /// </summary>
        /// <returns>a string representation of this sensor.</returns>
        public override string ToString()
        {
          // ByValTStr marshaling ends each string at its first null character, so no padding
          // appears here.
          return Vendor + " " + Name;
        }

        #region Sensor overrides.

        public override float MaximumRange
        {
            get { return m_SensorProps.maximum_range; }
        }

        public override int MinDelay
        {
            get { return m_SensorProps.min_delay; }
        }

        public override string Name
        {
            get { return m_SensorProps.name; }
        }

        public override float Power 
        {
            get { return m_SensorProps.power; }
        }

        public override float Resolution
        {
            get { return m_SensorProps.resolution; }
        }

        public override SensorType Type
        {
            // The cast does not check the value, so a type number with no matching SensorType
            // member comes back as that raw number.
            get { return (SensorType)m_SensorProps.sensor_type; }
        }

        public override string Vendor
        {
            get { return m_SensorProps.vendor; }
        }

        public override int Version
        {
            get { return m_SensorProps.version; }
        }

        public override string SerialNumber
        {
            get { return m_SensorProps.serial_number; }
        }
        #endregion


        /// <summary>
        /// Create an instance of this <see cref="Sensor"/>
        /// </summary>
        /// <param name="index">Index number for this sensor</param>
        public SensorImpl(int index)
        {
            // Stored so that UpdateSensorProps can query the same sensor again later.
            m_SensorPropIndex = index;
            // Loaded in the constructor, so every override has data as soon as the instance
            // exists.
            UpdateSensorProps();
        }

        /// <summary>
        /// Updates the sensor instance to match the sensor it represents.
        /// </summary>
        public void UpdateSensorProps()
        {
            // Every override returns the copy taken here until the next update, not live native
            // values.
            IntPtr sensor = ClientGetSensorProperties(m_SensorPropIndex);
            // PtrToStructure copies by field order and size, so SENSOR_PROPERTIES must keep the
            // native field order. With CharSet.Auto the ByValTStr fields are inline character
            // arrays of 128, 128 and 32. Changing any field's type or size shifts every field
            // after it.
            m_SensorProps = (SENSOR_PROPERTIES)(Marshal.PtrToStructure(sensor, typeof(SENSOR_PROPERTIES)));
        }
    }
}
