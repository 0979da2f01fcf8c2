namespace Brimeto.MGISSDK.Utilities
{
    //
    // Summary:
    //   Provides internal configuration settings for enabling test mode, to be used in emulation and mocking scenarios 
    //   for simplied testing on non-CE.Net platforms.
    public class TestModeOptions
    {
        /// <summary>
        /// The current enabled/disabled/connection options
        /// </summary>
        private static TestModeOptions _instance = null;
        // whether to enable testing mode
        private bool m_bEnableTestMode;
        // which type of connection specified
        private ConnectionType m_Connection;
        // the selected baud rate of the receiver
        private ulong m_BaudRate;
        // whether to log everything received
        private bool m_bLogReplayFile;
        // the selected NMEA log file
        private string m_ReplayFileName;
        // whether to output debug information
        private bool m_bLogDebugFile;
        // the debug output file
        private string m_DebugFileName;
        // the level of debug data
        private DebugLevelType m_DebugLevel;

        //
        // Summary:
        //   Initializes a new instance of the Brimeto.MGISSDK.Utilities.TestModeOptions class.
        private TestModeOptions()
        {
            EnableTestMode = false;
            Connection = TestModeOptions.ConnectionType.Normal;

            NMEABaudRate = 9600;
            LogReplayFile = false;
            ReplayFileName = "";
            LogDebugFile = false;
            DebugFileName = "";
            DebugLevel = TestModeOptions.DebugLevelType.None;
        }

        //
        // Summary:
        //   Gets singleton options instance.
        public static TestModeOptions Instance
        {
            get
            {
                if (null == _instance) _instance = new TestModeOptions();
                return _instance;
            }
        }

        //
        // Summary:
        //   Gets or sets whether to enable testing mode.
        public bool EnableTestMode 
        {
            get { return m_bEnableTestMode; }
            set { m_bEnableTestMode = value; }
        }

        //
        // Summary:
        //   Gets or sets which protocol connection type is being used.
        public ConnectionType Connection
        {
            get { return m_Connection; }
            set { m_Connection = value; }
        }

        //
        // Summary:
        //   Gets or sets the selected baud rate of the receiver.
        public ulong NMEABaudRate
        {
            get { return m_BaudRate; }
            set { m_BaudRate = value; }
        }

        //
        // Summary:
        //   Gets or sets whether to log everything received.
        public bool LogReplayFile
        {
            get { return m_bLogReplayFile; }
            set { m_bLogReplayFile = value; }
        }

        //
        // Summary:
        //   Gets or sets the selected NMEA log file.
        public string ReplayFileName
        {
            get { return m_ReplayFileName; }
            set { m_ReplayFileName = value; }
        }
        //
        // Summary:
        //   Gets or sets whether to output debug information.
        public bool LogDebugFile
        {
            get { return m_bLogDebugFile; }
            set { m_bLogDebugFile = value; }
        }

        //
        // Summary:
        //   Gets or sets the debug output file.
        public string DebugFileName
        {
            get { return m_DebugFileName; }
            set { m_DebugFileName = value; }
        }

        //
        // Summary:
        //   Gets or sets the level of debug data.
        public DebugLevelType DebugLevel
        {
            get { return m_DebugLevel; }
            set { m_DebugLevel = value; }
        }

        //
        // Summary:
        //   Defines the type of protocol to be used for communicating with the receiver. See Values
        //   for more details.
        public enum ConnectionType
        {
            // Normal connections
            Normal,

            // NMEA only connection
            NMEA,

            // Replay a previously saved .nmea file
            Replay
        }

        // The level of TestMode output logging
        public enum DebugLevelType
        {
            //
            // Summary:
            //  No testing messages logged
            None,
            //
            // Summary:
            //   Visual warning in messagebox
            Minimal,
            //
            // Summary
            //  everything that happens will get logged to the file
            Full
        };
    }
}
