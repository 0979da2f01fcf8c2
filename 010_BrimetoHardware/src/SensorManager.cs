/*
 * Exposes the device's native sensor service to managed code through one shared manager, plus
 * static helpers for calibration, laser settings and rotation math. The first use of Instance
 * registers a native client, wraps each reported sensor and starts a high-priority thread that
 * drains native events and hands them to registered listeners. Each listener has one handler
 * holding a sensor bitmask and per-sensor rate divisors. After every register or unregister, the
 * union of all masks is pushed to the native client so only wanted sensors report. Dispose clears
 * that mask, stops and joins the thread, then releases the native client.
 */
using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Microsoft.Win32;
using System.IO;

//------------------------------------------------------------------------------
namespace Brimeto.Hardware
{
    #region Managed Sensor Manager
    //------------------------------------------------------------------------------
    public class SensorManager : IDisposable
    {
        #region Public Axis Constants
        /// <summary>
        /// Axis codes for RemapCoordinateSystem: the low two bits name the axis (1 to 3) and bit
        /// 0x80 marks the negative direction, so AXIS_MINUS_Y is 0x82.
        /// </summary>
        public const int AXIS_X = 1;
        public const int AXIS_Y = 2;
        public const int AXIS_Z = 3;
        public const int AXIS_MINUS_X = 1 | 0x80;
        public const int AXIS_MINUS_Y = 2 | 0x80;
        public const int AXIS_MINUS_Z = 3 | 0x80;
        #endregion

        #region Private Sensor Index Constants
        private const int SENSOR_MAGNETIC_FIELD = 0;
        private const int SENSOR_GYROSCOPE = 1;
        private const int SENSOR_ACCELEROMETER = 2;
        private const int SENSOR_ROTATION_VECTOR = 3;
        private const int SENSOR_RAW_MAGNETIC_FIELD = 4;
        private const int SENSOR_RAW_GYROSCOPE = 5;
        private const int SENSOR_RAW_ACCELEROMETER = 6;
        private const int SENSOR_RANGE = 7;
        private const int SENSOR_MAGNETIC_DIP = 8;
        #endregion

        #region Internal unmanaged DLL references with Event Helper wait thread
        //------------------------------------------------------------------------------
        [ DllImport("SensorShared.dll") ]
        static extern int ClientInit();

        [ DllImport("SensorShared.dll") ]
        static extern void ClientDeinit( int clientID );

        [ DllImport("SensorShared.dll") ]
        static extern void ClientSetSensorMask( int clientID, uint mask );

        /// <summary>
        /// Blocks for up to timeout milliseconds for native data; the event thread calls it with
        /// 500 and treats true as a sign that events may be queued.
        /// </summary>
        [ DllImport("SensorShared.dll") ]
        static extern bool ClientWaitEventData( uint timeout );

        /// <summary>
        /// Returns the next queued event for this client, or IntPtr.Zero when the queue is empty;
        /// each non-zero pointer read by the event thread is handed back through
        /// ClientReleaseEventData.
        /// </summary>
        [ DllImport("SensorShared.dll") ]
        static extern IntPtr ClientGetNextEventData( int clientID );

        [ DllImport("SensorShared.dll") ]
        static extern void ClientReleaseEventData( IntPtr eventPtr );

        [ DllImport("SensorShared.dll") ]
        static extern int ClientGetSensorCount();

        /// <summary>
        /// The index is the same 0-based position used for m_Sensors.
        /// </summary>
        [ DllImport("SensorShared.dll") ]
        static extern bool ClientIsSensorAvailable( int index );

        /// <summary>
        /// Windows CE performs set, reset and pulse on events through EventModify in coredll,
        /// taking one of the EventFlags values.
        /// </summary>
        [ DllImport("coredll.dll", EntryPoint = "EventModify", SetLastError = true) ]
        static extern int CEEventModify( IntPtr hEvent, uint function );

        [ DllImport("coredll.dll", EntryPoint = "CreateEvent", SetLastError = true) ]
        static extern IntPtr CECreateEvent( IntPtr lpEventAttributes, int bManualReset, int bInitialState, string lpName );

        [ DllImport("coredll.dll", EntryPoint = "CloseHandle", SetLastError = true) ]
        static extern int CECloseHandle( IntPtr hObject );
        #endregion

        #region Public Interface    
        #region Sensor Selection and Access
        /// <summary>
        /// This method provides a default sensor for a given type.
        /// </summary>
        /// <param name="type">A sensor type</param>
        /// <returns>Sensor corresponding to the specified type, or null if not supported</returns>
        public Sensor GetDefaultSensor( SensorType type )
        {
            // After Dispose no native lookup is made and null is returned.
            if( m_bDisposed == true )
                return null;

            // Sensors are searched in index order, so the lowest-indexed available sensor of the
            // type wins. Availability is asked anew on each call.
            for( int i=0; i < m_Sensors.Length; i++ )
            {
                if( type == m_Sensors[ i ].Type &&
                    ClientIsSensorAvailable( i ) == true )
                {
                    SensorImpl impl = (SensorImpl)m_Sensors[ i ];
                    // Refreshes the sensor's properties before it is handed out.
                    impl.UpdateSensorProps();
                    return m_Sensors[ i ];
                }
            }

            return null;
        }

        /// <summary>
        /// This method returns a list of sensors for a given type.
        /// </summary>
        /// <param name="type">A sensor type</param>
        /// <returns>Sensors corresponding to the specified type, or empty list if not supported</returns>
        public IList<Sensor> GetSensorList( SensorType type )
        {
            List<Sensor> returnList = new List<Sensor>();

            if( m_bDisposed == true )
                return returnList;

            for( int i=0; i < m_Sensors.Length; i++ )
            {
                // SensorType.All (-1) matches every sensor; otherwise only sensors with an equal
                // Type are kept, and both cases are still filtered by availability.
                if( type == SensorType.All ||
                    type == m_Sensors[ i ].Type )
                {
                    if( ClientIsSensorAvailable( i ) == true )
                    {
                        SensorImpl impl = (SensorImpl)m_Sensors[ i ];
                        impl.UpdateSensorProps();
                        returnList.Add( m_Sensors[ i ] );
                    }
                }
            }

            return returnList;
        }
        #endregion

        #region Listener Registration
        /// <summary>
        /// Registers a ISensorEventListener implementor for accessing specifically registered Sensor types.
        /// </summary>
        /// <param name="listener">A ISensorEventListener</param>
        /// <param name="sensor">A Sensor</param>
        /// <param name="delay">Sampling rate in micro seconds</param>
        /// <returns>true if sensor supported and successfully registered, otherwise false</returns>
        public bool RegisterListener( ISensorEventListener listener, Sensor sensor, SensorDelay delay )
        {
            // For a value outside the four named members the switch leaves the cast number itself;
            // for example, (SensorDelay)7 gives 7.
            int sensorDelay = (int)delay;

            if( null == listener || null == sensor )
                return false;
            
           // Maps each rate to a period in microseconds, from Fastest at 10000 (10 ms) to Normal
           // at 100000 (100 ms).
           switch( delay )
            {
                case SensorDelay.Fastest:
                    sensorDelay = 10000;
                    break;

                case SensorDelay.Game:
                    sensorDelay = 20000;
                    break;

                case SensorDelay.Ui:
                    sensorDelay = 50000;
                    break;

                case SensorDelay.Normal:
                    sensorDelay = 100000;
                    break;
            }

            // The sensor must be a SensorImpl, as every sensor created by this manager is; any
            // other Sensor subtype makes this cast throw.
            SensorImpl impl = (SensorImpl)sensor;

            lock( this )
            {
                // There is one handler per listener. A second registration for the same listener
                // adds the sensor to the existing mask and overwrites that sensor's divisor, so
                // the newest delay wins.
                SensorListenerHandler handler = m_ListenerVector.Find( p => p.m_EventListener == listener );

                if( handler != null )
                {
                    handler.AddSensor( impl, sensorDelay );
                }
                else
                {
                    m_ListenerVector.Add( new SensorListenerHandler( listener, impl, sensorDelay ) );
                }

                // The union mask is recomputed and pushed while the lock is still held, so the
                // native mask matches the list the event thread walks.
                HandleGlobalSensorMask();
            }

            // True is returned whenever both arguments are non-null; sensor availability is not
            // checked here.
            return true;
        }

        /// <summary>
        /// Unregisters a ISensorEventListener implementor for accessing specifically registered Sensor types.
        /// </summary>
        /// <param name="listener">A ISensorEventListener</param>
        /// <param name="sensor">A Sensor</param>
        public void UnregisterListener( ISensorEventListener listener, Sensor sensor )
        {
            if( null == listener || null == sensor )
                return;
            
            lock( this )
            {
                SensorListenerHandler handler = m_ListenerVector.Find( p => p.m_EventListener == listener );

                if( handler != null )
                {
                    SensorImpl impl = (SensorImpl)sensor;
                    // Clears the sensor's bit and resets its divisor and rolling count.
                    handler.RemoveSensor( impl );

                    // A listener left with no sensors is dropped, so a later RegisterListener
                    // creates a fresh handler with reset accuracy tracking.
                    if( handler.m_SensorMask == 0 )
                        m_ListenerVector.Remove( handler );
                }

                HandleGlobalSensorMask();
            }
        }

        /// <summary>
        /// Unregisters all registered Sensor types for a specific  ISensorEventListener implementor.
        /// </summary>
        /// <param name="listener">The implementor of ISensorEventListener</param>
        public void UnregisterListener( ISensorEventListener listener )
        {
            if( null == listener )
                return;
            
            lock( this )
            {
                SensorListenerHandler handler = m_ListenerVector.Find( p => p.m_EventListener == listener );
                
                if( handler != null )
                {
                    // Removes the handler with all of its sensors. An unknown listener changes
                    // nothing, but the mask is still refreshed below.
                    m_ListenerVector.Remove( handler );
                }

                HandleGlobalSensorMask();
            }
        }
        #endregion

        #region Singleton getter (renderer / service)
        //------------------------------------------------------------------------------
        static string m_LockObj = "";
        /// <summary>
        /// Created lazily by Instance and not cleared by Dispose, so after Dispose Instance keeps
        /// returning the disposed manager, whose lookups give null or an empty list.
        /// </summary>
        static SensorManager m_Instance = null;

        public static SensorManager Instance
        {
            get
            {
                // The first caller constructs the manager, which registers the native client and
                // starts the event thread; later callers get the same object.
                lock( m_LockObj )
                {
                    if( m_Instance == null )
                    {
                        m_Instance = new SensorManager();
                    }

                    return m_Instance;
                }
            }
        }
        #endregion

        #region Public object destructor
        //------------------------------------------------------------------------------
        public void Dispose()
        {
            // The lock keeps Dispose from interleaving with register, unregister and event
            // dispatch; a second call returns at the check below.
            lock( this )
            {
                if( m_bDisposed == true )
                    return;

                // Must run before m_bDisposed is set, because stopSensorManager returns early once
                // it is true; it sets the native mask to 0 so no further sensor data is requested.
                stopSensorManager();
                m_bDisposed = true;

                // Tells the event thread to leave its loops at its next check of the flag.
                m_ThreadGo = false;
            }
            // The thread waits at most 500 ms per poll and then rechecks m_ThreadGo, so this Join
            // returns after the current wait or batch finishes; it is outside the lock, which the
            // thread takes to dispatch events.
            m_ManagerThread.Join();
            // Released only after the thread has exited, so ClientGetNextEventData is no longer
            // using the client id.
            ClientDeinit( m_ClientID );
        }
        #endregion

        #region Sensor Calibration Interface
        //------------------------------------------------------------------------------
        /// <summary>
        /// Performs sensor calibration asynchronously with automatic selection of calibration type.
        /// </summary>
        /// <returns>true if process was successfully started, otherwise false</returns>
        public static bool DoSensorCalibration()
        {
            // Automatic has no case in the switch of the full overload, so the tool is started
            // with empty arguments.
            return DoSensorCalibration( SensorCalibrationMethod.Automatic, true );
        }

        /// <summary>
        /// Performs sensor calibration asynchronously with specified calibration type.
        /// </summary>
        /// <param name="calibrationType">Calibration type</param>
        /// <returns>true if process was successfully started, otherwise false</returns>
        public static bool DoSensorCalibration( SensorCalibrationMethod calibrationType )
        {
            return DoSensorCalibration( calibrationType, true );
        }

        /// <summary>
        /// Performs sensor calibration synchronously or asynchronously with specified calibration type.
        /// </summary>
        /// <param name="calibrationType">Calibration type</param>
        /// <param name="async">true if wanted to be asynchronous, otherwise false</param>
        /// <returns>true if process was successfully started, otherwise false</returns>
        public static bool DoSensorCalibration( SensorCalibrationMethod calibrationType, bool async )
        {
            bool returnValue = false;

            string fileName = "\\Windows\\SensorCal.exe";
            string arguments = "";

            // Automatic keeps empty arguments; each of the other three methods passes one keyword
            // to the calibration tool.
            switch( calibrationType )
            {
                case SensorCalibrationMethod.AutomaticNoChoice:
                    arguments = "autonochoice";
                    break;

                case SensorCalibrationMethod.Fast:
                    arguments = "magonly";
                    break;

                case SensorCalibrationMethod.Full:
                    arguments = "magandacc";
                    break;
            }

            // Process.Start returns the new process or null, so the result only says the tool was
            // launched, not that calibration succeeded.
            Process process = Process.Start( fileName, arguments );
            returnValue = ( process != null );

            // With async false the call blocks until the tool exits.
            if( async == false )
                process.WaitForExit();

            return returnValue;
        }

        /// <summary>
        /// Indicates whether or not the device has stored calibration data.
        /// </summary>
        public static bool HasCalibration
        {
            get
            {
                try
                {
                    // Stored calibration is taken to exist when at least one file matching ma*.bin
                    // is in this folder.
                    string[] files = Directory.GetFiles( @"\Windows\STIMData\SnState", "ma*.bin" );

                    return ( files.Length > 0 );
                }
                catch
                {
                }

                // Any exception from the folder lookup, such as a missing directory, is swallowed
                // and reported as no calibration.
                return false;
            }
        }
        #endregion        

        #region Laser Parameter / Host Alignment Interface
        //------------------------------------------------------------------------------
        /// <summary>
        /// Gets the laser parameters.
        /// </summary>
        /// <param name="laserToCameraAlignmentQuaternion">[OUT] the laser to camera alignment quaternion.</param>
        /// <param name="laserToCameraHorizontalMisalignmentRadians">[OUT] the laser to camera horizontal alignment in radians.</param>
        /// <param name="laserToCameraVerticalMisalignmentRadians">[OUT] the laser to camera vertical misalignment in radians.</param>
        /// <returns>true if parameters stored on device, false otherwise.</returns>
        public static bool GetLaserParameters( out float[] laserToCameraAlignmentQuaternion, out float laserToCameraHorizontalMisalignmentRadians, out float laserToCameraVerticalMisalignmentRadians )
        {
            bool returnValue = false;

            // The outputs get a zeroed 4-element array and zero angles first, so callers receive
            // these defaults whenever false is returned.
            laserToCameraAlignmentQuaternion = new float[ 4 ];
            laserToCameraHorizontalMisalignmentRadians = 0f;
            laserToCameraVerticalMisalignmentRadians = 0f;

            // Goes through the shared instance, so this call creates the manager and its thread if
            // nothing else has.
            Sensor laserSensor = SensorManager.Instance.GetDefaultSensor( SensorType.Range );

            if( laserSensor != null )
            {
                // Parameters are stored per device under a key named after the range sensor's
                // serial number, with surrounding whitespace trimmed.
                RegistryKey subKey = Registry.LocalMachine.OpenSubKey( @"System\Receiver\Cal\" + laserSensor.SerialNumber.Trim() );

                if( subKey != null )
                {
                    byte[] LCQ = (byte[])subKey.GetValue( "LCQ" );
                    byte[] LCH = (byte[])subKey.GetValue( "LCH" );
                    byte[] LCV = (byte[])subKey.GetValue( "LCV" );

                    // All three values must be present and long enough: 16 bytes for four floats
                    // and 4 bytes for each angle. Otherwise the outputs stay at their defaults.
                    if( LCQ != null && LCQ.Length >= 16 &&
                        LCH != null && LCH.Length >= 4 &&
                        LCV != null && LCV.Length >= 4 )
                    {
                        for( int i=0; i < 4; i++ )
                        {
                            // Each float is read from 4 bytes at offset i*4 in the platform's byte
                            // order, so bytes 0-3 give element 0 and bytes 12-15 give element 3.
                            laserToCameraAlignmentQuaternion[ i ] = BitConverter.ToSingle( LCQ, i * 4 );
                        }

                        laserToCameraHorizontalMisalignmentRadians = BitConverter.ToSingle( LCH, 0 );
                        laserToCameraVerticalMisalignmentRadians = BitConverter.ToSingle( LCV, 0 );

                        returnValue = true;
                    }
                    
                    // Reached on both the success path and the short-data path, so the key is
                    // always closed once opened.
                    subKey.Close();
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Performs laser alignment.
        /// </summary>
        public static bool DoLaserAlignment()
        {
            // Defaults to asynchronous: the tool is launched and the call returns at once.
            return DoLaserAlignment( true );
        }

        /// <summary>
        /// Performs laser alignment.
        /// </summary>
        public static bool DoLaserAlignment( bool async )
        {
            bool returnValue = false;

            string fileName = "\\Windows\\LaserAlignment.exe";
            string arguments = "";

            // Launches the alignment tool without arguments; as with calibration, true only means
            // the process started.
            Process process = Process.Start( fileName, arguments );
            returnValue = ( process != null );

            if( async == false )
                process.WaitForExit();

            return returnValue;
        }
        #endregion

        #region Set Laser Pointer Interface
        //------------------------------------------------------------------------------
        /// <summary>
        /// Turns the laser off.
        /// </summary>
        public static bool SetLaserPointer()
        {
            // The parameterless overload always turns the laser off.
            return SetLaserPointer( LaserPointerMode.Off );
        }

        /// <summary>
        /// Sets the laser pointer to one of three possible modes.
        /// </summary>
        /// <param name="mode">Laser pointer mode.</param>
        /// <returns>true if successfully set, otherwise false</returns>
        public static bool SetLaserPointer( LaserPointerMode mode )
        {
            bool returnValue = false;

            // Opened writable; if the key does not exist, nothing is written or signaled and false
            // is returned.
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey( @"System\Receiver", true );

            if( subKey != null )
            {
                // The enum's numeric value is stored, so Off writes 0, Solid writes 1 and Flash
                // writes 2.
                uint laserPtrType = (uint)mode;
                subKey.SetValue( "LaserPtrType", laserPtrType, RegistryValueKind.DWord );

                // The value is written before the event is set, so anything woken by the event
                // reads the new mode. CreateEvent with an existing name opens that event; here it
                // is auto-reset and initially unsignaled.
                IntPtr hSetPointerEvent = CreateEvent( false, false, "LASERHOST:SetPointer" );
                SetEvent( hSetPointerEvent );
                // Closing right after signaling only drops this process's handle to the named
                // event.
                CloseHandle( hSetPointerEvent );
                // True reflects that the key was opened and the value written; the results of the
                // event calls are not checked.
                returnValue = true;
            }

            return returnValue;
        }                
        #endregion

        #region Rotation Matrix Helpers
        //------------------------------------------------------------------------------
        /// <summary>
        /// Transposes a 3x3 or 4x4 rotation matrix in place.
        /// </summary>
        /// <param name="R">Rotation matrix</param>
        public static void TransposeMatrix( float[] R )
        {
            // In a row-major 4x4 matrix, element (r,c) is at r*4+c, so swapping pairs such as 1
            // with 4 and 2 with 8 mirrors it across the diagonal, which stays put. Lengths other
            // than 16 or 9 are left unchanged.
            if( R.Length == 16 )
            {
                exchange_floats( R, 1, 4 );
                exchange_floats( R, 2, 8 );
                exchange_floats( R, 6, 9 );
                exchange_floats( R, 3, 12 );
                exchange_floats( R, 7, 13 );
                exchange_floats( R, 11, 14 );
                return;
            }

            if( R.Length == 9 )
            {
                // For a 3x3 matrix, element (r,c) is at r*3+c, so indices 1/3, 2/6 and 5/7 are the
                // off-diagonal pairs.
                exchange_floats( R, 1, 3 );
                exchange_floats( R, 2, 6 );
                exchange_floats( R, 5, 7 );
            }
        }

        /// <summary>
        /// Computes the device orientation (azimuth, pitch, roll) from a rotation matrix.
        /// </summary>
        /// <param name="R">3x3 or 4x4 rotation matrix</param>
        /// <param name="values">Receives azimuth, pitch and roll in radians</param>
        /// <returns>The values array</returns>
        public static float[] GetOrientation( float[] R, float[] values )
        {
            // R is read row-major, with element (r,c) of a 3x3 matrix at R[r*3+c]. For the
            // identity matrix, azimuth atan2(0,1), pitch asin(0) and roll atan2(0,1) are all 0.
            // The values array must hold at least three floats.
            if( R.Length == 9 )
            {
                values[ 0 ] = (float)Math.Atan2( R[ 1 ], R[ 4 ] );
                values[ 1 ] = (float)Math.Asin( -R[ 7 ] );
                values[ 2 ] = (float)Math.Atan2( -R[ 6 ], R[ 8 ] );
            }
            else
            {
                // Any length other than 9 is read as 4x4, using the same matrix elements at 4-wide
                // row offsets.
                values[ 0 ] = (float)Math.Atan2( R[ 1 ], R[ 5 ] );
                values[ 1 ] = (float)Math.Asin( -R[ 9 ] );
                values[ 2 ] = (float)Math.Atan2( -R[ 8 ], R[ 10 ] );
            }

            return values;
        }

        /// <summary>
        /// Rotates a rotation matrix so that it is expressed in a different coordinate system.
        /// </summary>
        /// <param name="inR">Rotation matrix to transform</param>
        /// <param name="X">Axis on which the device X axis is mapped</param>
        /// <param name="Y">Axis on which the device Y axis is mapped</param>
        /// <param name="outR">Transformed rotation matrix</param>
        /// <returns>true on success, otherwise false</returns>
        public static bool RemapCoordinateSystem( float[] inR, int X, int Y, float[] outR )
        {
            // When the same array is passed for input and output, the result goes to a temporary
            // first. The implementation reads inR while writing outR and would otherwise overwrite
            // inputs it still needs.
            if( inR == outR )
            {
                float[] temp = new float[ inR.Length ];

                if( remapCoordinateSystemImpl( inR, X, Y, temp ) )
                {
                    int size = outR.Length;

                    for( int i=0; i < size; i++ )
                        outR[ i ] = temp[ i ];

                    return true;
                }
            }

            // Also reached when an in-place remap fails. The implementation rejects before writing
            // anything, so it returns false again and the array is untouched.
            return remapCoordinateSystemImpl( inR, X, Y, outR );
        }

        /// <summary>
        /// Converts a rotation vector into a 3x3 or 4x4 rotation matrix.
        /// </summary>
        /// <param name="R">Receives the rotation matrix</param>
        /// <param name="rotationVector">Rotation vector</param>
        public static void GetRotationMatrixFromVector( float[] R, float[] rotationVector )
        {
            float q0;
            float q1 = rotationVector[ 0 ];
            float q2 = rotationVector[ 1 ];
            float q3 = rotationVector[ 2 ];

            // A 4-element vector carries w as its last component. With three components, w is
            // rebuilt as sqrt(1 - x² - y² - z²), clamped to 0 when the sum exceeds 1; for example,
            // (0, 0, 0.7071) gives w ≈ 0.7071.
            if( rotationVector.Length == 4 )
            {
                q0 = rotationVector[ 3 ];
            }
            else
            {
                q0 = 1f - q1 * q1 - q2 * q2 - q3 * q3;
                q0 = ( q0 > 0f ) ? (float)Math.Sqrt( q0 ) : 0f;
            }

            // These doubled products are shared by the matrix entries. Continuing the example,
            // sqq3 ≈ 1 and q3q0 ≈ 1, giving R[0]=0, R[1]=-1, R[3]=1, R[4]=0 and R[8]=1, a 90° turn
            // about Z. A zero vector gives w=1 and the identity matrix.
            float sqq1 = 2f * q1 * q1;
            float sqq2 = 2f * q2 * q2;
            float sqq3 = 2f * q3 * q3;
            float q1q2 = 2f * q1 * q2;
            float q3q0 = 2f * q3 * q0;
            float q1q3 = 2f * q1 * q3;
            float q2q0 = 2f * q2 * q0;
            float q2q3 = 2f * q2 * q3;
            float q1q0 = 2f * q1 * q0;

            // R arrays of a length other than 9 or 16 are left untouched.
            if( R.Length == 9 )
            {
                R[ 0 ] = 1f - sqq2 - sqq3;
                R[ 1 ] = q1q2 - q3q0;
                R[ 2 ] = q1q3 + q2q0;

                R[ 3 ] = q1q2 + q3q0;
                R[ 4 ] = 1f - sqq1 - sqq3;
                R[ 5 ] = q2q3 - q1q0;

                R[ 6 ] = q1q3 - q2q0;
                R[ 7 ] = q2q3 + q1q0;
                R[ 8 ] = 1f - sqq1 - sqq2;
                return;
            }

            if( R.Length == 16 )
            {
                // The 4x4 form writes the same 3x3 block in 4-wide rows and sets the last column
                // and row to identity padding.
                R[ 0 ] = 1f - sqq2 - sqq3;
                R[ 1 ] = q1q2 - q3q0;
                R[ 2 ] = q1q3 + q2q0;
                R[ 3 ] = 0f;

                R[ 4 ] = q1q2 + q3q0;
                R[ 5 ] = 1f - sqq1 - sqq3;
                R[ 6 ] = q2q3 - q1q0;
                R[ 7 ] = 0f;

                R[ 8 ] = q1q3 - q2q0;
                R[ 9 ] = q2q3 + q1q0;
                R[ 10 ] = 1f - sqq1 - sqq2;
                R[ 11 ] = 0f;

                R[ 12 ] = R[ 13 ] = R[ 14 ] = 0f;
                R[ 15 ] = 1f;
            }
        }

        /// <summary>
        /// Converts a rotation vector into a normalized quaternion (w, x, y, z).
        /// </summary>
        /// <param name="Q">Receives the quaternion</param>
        /// <param name="rv">Rotation vector</param>
        public static void GetQuaternionFromVector( float[] Q, float[] rv )
        {
            // Q is written as (w, x, y, z), so the vector's x, y and z move up one slot and Q
            // needs four elements. w comes from a fourth component or is rebuilt as in
            // GetRotationMatrixFromVector.
            if( rv.Length == 4 )
            {
                Q[ 0 ] = rv[ 3 ];
            }
            else
            {
                Q[ 0 ] = 1f - rv[ 0 ] * rv[ 0 ] - rv[ 1 ] * rv[ 1 ] - rv[ 2 ] * rv[ 2 ];
                Q[ 0 ] = ( Q[ 0 ] > 0f ) ? (float)Math.Sqrt( Q[ 0 ] ) : 0f;
            }

            Q[ 1 ] = rv[ 0 ];
            Q[ 2 ] = rv[ 1 ];
            Q[ 3 ] = rv[ 2 ];
        }
        #endregion
        #endregion
        
        #region Private internal members

        /// <summary>
        /// Set once by Dispose; public lookups and mask updates check it before touching the native
        /// client.
        /// </summary>
        private bool m_bDisposed;
        private int m_SensorCount;
        private Sensor[] m_Sensors;
        private Thread m_ManagerThread;
        /// <summary>
        /// Loop flag for the event thread, cleared by Dispose; the thread reads it between waits
        /// and between events.
        /// </summary>
        private bool m_ThreadGo;

        /// <summary>
        /// Native client handle from ClientInit, passed to every per-client native call.
        /// </summary>
        private int m_ClientID = -1;

        /// <summary>
        /// Per-listener state: a bitmask of subscribed sensors and, per sensor index, an event
        /// counter, a delivery divisor and the last accuracy reported.
        /// </summary>
        class SensorListenerHandler
        {
            public ISensorEventListener m_EventListener;
            public uint m_SensorMask;
            public uint[] m_RollingCount;
            public uint[] m_SensorDivisor;
            public int[] m_LastAccuracy;

            /// <summary>
            /// The per-sensor arrays are sized MAX_NUM_SENSORS, so every SensorIndex used here must
            /// be below that.
            /// </summary>
            public SensorListenerHandler( ISensorEventListener listener, Sensor sensor, int delay )
            {
                m_EventListener = listener;
                SensorImpl impl = (SensorImpl)sensor;
                m_SensorMask = impl.SensorMask;

                m_RollingCount = new uint[ DEFINES.MAX_NUM_SENSORS ];
                m_SensorDivisor = new uint[ DEFINES.MAX_NUM_SENSORS ];
                m_LastAccuracy = new int[ DEFINES.MAX_NUM_SENSORS ];
                // Starting at -1 makes the first delivered event also call OnAccuracyChanged for
                // any accuracy value other than -1.
                for( int i=0; i < DEFINES.MAX_NUM_SENSORS; i++ )
                    m_LastAccuracy[ i ] = -1;

                AddSensor( impl, delay );
            }

            public void AddSensor( SensorImpl sensorImpl, int delay )
            {
                m_SensorMask |= sensorImpl.SensorMask;
                // The divisor is the requested period divided by the sensor's MinDelay, using
                // integer division. For example, Ui (50000) over a MinDelay of 10000 gives 5, so
                // every 5th event is delivered. A request faster than MinDelay gives 0 and is
                // raised to 1 below, which delivers every event.
                m_SensorDivisor[ sensorImpl.SensorIndex ] = (uint)delay / (uint)sensorImpl.MinDelay;

                if( m_SensorDivisor[ sensorImpl.SensorIndex ] < 1 )
                    m_SensorDivisor[ sensorImpl.SensorIndex ] = 1;
            }

            /// <summary>
            /// Resetting the count means a later re-add starts delivery with the next matching
            /// event.
            /// </summary>
            public void RemoveSensor( SensorImpl sensorImpl )
            {
                m_SensorMask &= ~sensorImpl.SensorMask;
                m_SensorDivisor[ sensorImpl.SensorIndex ] = 0;
                m_RollingCount[ sensorImpl.SensorIndex ] = 0;
            }
        }

        /// <summary>
        /// Shared between callers and the event thread; every access in this class is made under
        /// lock(this).
        /// </summary>
        private List<SensorListenerHandler> m_ListenerVector;

        //------------------------------------------------------------------------------
        private SensorManager()
        {
            m_ListenerVector = new List<SensorListenerHandler>();

            // The client is registered before sensors are counted or the thread starts, so
            // m_ClientID is set for every later call.
            m_ClientID = ClientInit();

            m_SensorCount = ClientGetSensorCount();
            // The array is created as SensorImpl[], which is why the (SensorImpl) casts on its
            // elements succeed; position i holds the native sensor at index i.
            m_Sensors = new SensorImpl[ m_SensorCount ];

            for( int i=0; i < m_SensorCount; i++ )
            {
                m_Sensors[ i ] = new SensorImpl( i );
            }

            // Start manager processing thread
            m_ThreadGo = true;
            m_ManagerThread = new Thread( ManagerThreadFunction );
            // A background thread, so it does not keep the process alive when Dispose is never called.
            m_ManagerThread.IsBackground = true;
            m_ManagerThread.Priority = ThreadPriority.Highest;
            m_ManagerThread.Start();
        }    

        //------------------------------------------------------------------------------
        void ManagerThreadFunction()
        {
            // One SensorEvent instance is reused for every event, so a listener that keeps the
            // reference sees its fields overwritten by the next event.
            SensorEvent evt = new SensorEvent();
            IntPtr pData = IntPtr.Zero;

            while( m_ThreadGo == true )
            {
                // Waiting at most 500 ms means a cleared m_ThreadGo is noticed within about that
                // time even when no data arrives.
                if( ClientWaitEventData( 500 ) == true )
                {
                    // Drains the native queue until it is empty before waiting again.
                    while( true )
                    {
                        // 1st have to get all the data from the sensor dll...
                        pData = ClientGetNextEventData( m_ClientID );

                        // Stops draining when the queue is empty or shutdown has begun.
                        if( pData == IntPtr.Zero || m_ThreadGo == false )
                        {
                            break;
                        }

                        // Copies the native record into a managed struct, including its values
                        // array.
                        SensorEvtData sed = (SensorEvtData)Marshal.PtrToStructure( pData, typeof( SensorEvtData ) );

                        // sensor_index selects the wrapper at the same position in m_Sensors.
                        evt.Sensor = m_Sensors[ sed.sensor_index ];
                        evt.Values = sed.values;
                        // The native record always carries 4 floats; values_count trims them to
                        // the valid ones, for example 3 for a three-axis reading.
                        Array.Resize<float>( ref evt.Values, sed.values_count );
                        evt.Accuracy = sed.accuracy;
                        evt.Timestamp = sed.timestamp;

                        lock( this )
                        {
                            // A copy is walked, so a listener may unregister from within its callback.
                            foreach( SensorListenerHandler handler in m_ListenerVector.ToArray() )
                            {
                                // A handler receives the event only when bit sensor_index of its
                                // mask is set.
                                if( 0 != ( ( 1 << sed.sensor_index ) & handler.m_SensorMask ) )
                                {
                                    int sensorIndex = sed.sensor_index;

                                    // The rolling count modulo the divisor throttles delivery:
                                    // with divisor 5, matching events numbered 0, 5, 10 and so on
                                    // reach the listener. The count advances for every matching
                                    // event, delivered or not.
                                    if( handler.m_RollingCount[ sensorIndex ] % handler.m_SensorDivisor[ sensorIndex ] == 0 )
                                    {
                                        handler.m_EventListener.OnSensorChanged( evt );

                                        // The accuracy callback follows OnSensorChanged and fires
                                        // only when the accuracy differs from the last one
                                        // delivered to this listener for this sensor.
                                        if( handler.m_LastAccuracy[ sensorIndex ] != evt.Accuracy )
                                            handler.m_EventListener.OnAccuracyChanged( evt.Sensor, evt.Accuracy );

                                        handler.m_LastAccuracy[ sensorIndex ] = evt.Accuracy;
                                    }

                                    handler.m_RollingCount[ sensorIndex ]++;
                                }
                            }
                        }

                        // The native buffer is released after dispatch; listeners work on the copy
                        // made by PtrToStructure.
                        ClientReleaseEventData( pData );
                    }
                }
            }
        }

        //------------------------------------------------------------------------------
        private void stopSensorManager()
        {
            // Returns early once disposed, which is why Dispose calls it before setting
            // m_bDisposed.
            if( m_bDisposed == true )
                return;

            // A zero mask asks the native client for no sensors.
            ClientSetSensorMask( m_ClientID, 0U );
        }

        //------------------------------------------------------------------------------
        private void HandleGlobalSensorMask()
        {
            if( m_bDisposed == true )
                return;

            // With no listeners the mask stays 0, which stops all sensor reporting.
            uint mask = 0;

            foreach( SensorListenerHandler handler in m_ListenerVector )
            {
                mask |= handler.m_SensorMask;
            }

            // The native client then reports only sensors with a bit set by at least one listener.
            ClientSetSensorMask( m_ClientID, mask );
        }

        //------------------------------------------------------------------------------
        private static IntPtr CreateEvent( bool bManualReset, bool bInitialState, string lpName )
        {
            // Passes no security attributes and converts the flags to the 0/1 integers the native
            // call takes.
            return CECreateEvent( IntPtr.Zero, Convert.ToInt32( bManualReset ), Convert.ToInt32( bInitialState ), lpName );
        }

        //------------------------------------------------------------------------------
        private static bool SetEvent( IntPtr hEvent )
        {
            // EventModify with EVENT_SET signals the event.
            return Convert.ToBoolean( CEEventModify( hEvent, (uint)EventFlags.EVENT_SET ) );
        }

        //------------------------------------------------------------------------------
        private static bool CloseHandle( IntPtr hObject )
        {
            // Converts the native nonzero/zero result to true or false.
            return Convert.ToBoolean( CECloseHandle( hObject ) );
        }

        //------------------------------------------------------------------------------
        private static void exchange_floats( float[] array, int first, int second )
        {
            // Swaps two elements in place.
            float temp = array[ first ];
            array[ first ] = array[ second ];
            array[ second ] = temp;
        }

        //------------------------------------------------------------------------------
        private static bool remapCoordinateSystemImpl( float[] inR, int X, int Y, float[] outR )
        {
            // Input and output must have the same length; every check runs before anything is
            // written.
            int length = outR.Length;

            if( inR.Length != length )
                return false;

            // Only bits 0, 1 and 7 may be set, because 0x7C covers bits 2 to 6.
            if( ( X & 0x7C ) != 0 || ( Y & 0x7C ) != 0 )
                return false;

            // An axis number of 0 is rejected.
            if( ( X & 0x3 ) == 0 || ( Y & 0x3 ) == 0 )
                return false;

            // Both codes must name different axes, so AXIS_X together with AXIS_MINUS_X is
            // rejected.
            if( ( X & 0x3 ) == ( Y & 0x3 ) )
                return false;

            // The XOR of two distinct axis numbers gives the third (1^2=3, 1^3=2, 2^3=1). The 0x80
            // bits combine too, so Z starts negative exactly when one of X or Y is.
            int Z = X ^ Y;

            // Converts the axis numbers 1 to 3 into column indices 0 to 2.
            int x = ( X & 0x3 ) - 1;
            int y = ( Y & 0x3 ) - 1;
            int z = ( Z & 0x3 ) - 1;

            // For a right-handed result, x and y must be the two axes that cyclically follow z;
            // otherwise Z's sign is flipped. Tracing X=AXIS_Y and Y=AXIS_X gives Z=3, x=1, y=0,
            // z=2, axisY=0 and axisZ=1. Since x differs from axisY, Z becomes 0x83 and the output
            // Z column is negated.
            int axisY = ( z + 1 ) % 3;
            int axisZ = ( z + 2 ) % 3;

            if( ( ( x ^ axisY ) | ( y ^ axisZ ) ) != 0 )
                Z ^= 0x80;

            // A code at or above 0x80 carries the negative flag.
            bool signX = ( X >= 0x80 );
            bool signY = ( Y >= 0x80 );
            bool signZ = ( Z >= 0x80 );

            // The row stride is 4 for a 4x4 matrix and 3 for a 3x3 matrix.
            int rowLength = ( length == 16 ) ? 4 : 3;

            // Only the 3x3 rotation block is remapped: output column x takes input column 0,
            // column y takes input column 1 and column z takes input column 2, each negated when
            // its sign flag is set.
            for( int row=0; row < 3; row++ )
            {
                int offset = row * rowLength;

                for( int col=0; col < 3; col++ )
                {
                    if( x == col )
                        outR[ offset + col ] = signX ? -inR[ offset ] : inR[ offset ];

                    if( y == col )
                        outR[ offset + col ] = signY ? -inR[ offset + 1 ] : inR[ offset + 1 ];

                    if( z == col )
                        outR[ offset + col ] = signZ ? -inR[ offset + 2 ] : inR[ offset + 2 ];
                }
            }

            if( length == 16 )
            {
                // The 4x4 result gets identity padding in its last row and column.
                outR[ 3 ] = outR[ 7 ] = outR[ 11 ] = outR[ 12 ] = outR[ 13 ] = outR[ 14 ] = 0f;
                outR[ 15 ] = 1f;
            }

            return true;
        }
        #endregion

        #region Private internal types
        /// <summary>
        /// Function codes accepted by EventModify.
        /// </summary>
        private enum EventFlags : int
        {
            EVENT_PULSE = 1,
            EVENT_RESET = 2,
            EVENT_SET = 3,
        }

        /// <summary>
        /// Must match the native event record field by field and in order, since PtrToStructure
        /// copies it by layout; values is a fixed 4-float array of which values_count entries are
        /// valid.
        /// </summary>
        struct SensorEvtData
        {
            public uint client_ref;
            public int sensor_index;
            public long timestamp;
            [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
            public float[] values;
            public int values_count;
            public int accuracy;
        }
        #endregion
    }
    #endregion

    #region Sensor Event Listener Interface
    //------------------------------------------------------------------------------
    public interface ISensorEventListener
    {
        /// <summary>
        /// This method is invoked every time there is a sensor event.
        /// </summary>
        /// <param name="evt">Sensor event</param>
        void OnSensorChanged( SensorEvent evt );

        /// <summary>
        /// This method is invoked every time there is an accuracy change.
        /// </summary>
        /// <param name="sensor">Sensor with accuracy change</param>
        /// <param name="accuracy">Accuracy</param>
        void OnAccuracyChanged( Sensor sensor, int accuracy );
    }
    #endregion

    #region Sensor Parameter Information Structures
    //------------------------------------------------------------------------------
    // sharedsensortypes.h must be kept up to date with these
    [StructLayout( LayoutKind.Sequential )]
    public struct SSensorParameters
    {
        /// <summary>
        /// Private but still marshaled as the first field. Sequential layout means the field order
        /// and every SizeConst must match the native definition.
        /// </summary>
        int version;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 9 )]
        public float[] acc_cal;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 9 )]
        public float[] acc_cal_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 9 )]
        public float[] gyr_cal;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 9 )]
        public float[] gyr_cal_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 9 )]
        public float[] mag_cal;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 9 )]
        public float[] mag_cal_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] gyr_to_acc;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] gyr_to_acc_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] mag_to_acc;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] mag_to_acc_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] board_to_acc;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] board_to_acc_err;
        public float cal_temp;
        public float cal_temp_err;
    };

    
    //------------------------------------------------------------------------------
    [StructLayout( LayoutKind.Sequential )]
    public struct SCameraParameters
    {
        /// <summary>
        /// As with SSensorParameters, the field order and SizeConst counts define the marshaled
        /// layout and must match the native definition.
        /// </summary>
        public int version;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
        public float[] lens_distortion;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
        public float[] lens_distortion_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
        public float[] intrinsics;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 5 )]
        public float[] intrinsics_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] cam_to_board;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 4 )]
        public float[] cam_to_board_err;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
        public short[] image_resolution;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
        public float[] field_of_view;
        [MarshalAs( UnmanagedType.ByValArray, SizeConst = 2 )]
        public float[] field_of_view_err;
    };
    #endregion
}
