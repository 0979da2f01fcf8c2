/*
 * Sets up a per-process log file under My Documents, then connects to a server on loopback port
 * 504, launching the server executable once if the connection is refused. StartServerAndConnect
 * creates the Connection and routes its data, idle, timeout and closed events to the abstract
 * handlers a subclass implements. ReleaseConnection detaches those handlers and disposes the
 * connection, while Dispose only disposes it. The Connection property stays null until
 * StartServerAndConnect runs.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using GalneNix.Win32;


namespace GNSSServerProxy
{
    public abstract class GNSSServerConnection : IDisposable
    {
        #region Nested Types

        public enum StartServerResult
        {
            None,
            Success,
            NotInstalled,
            NotListening
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Null until StartServerAndConnect runs, and null again after ReleaseConnection or
        /// Dispose.
        /// </summary>
        private Connection _connection;

        #endregion

        #region Public Properties

        public Connection Connection { get { return _connection; } }

        #endregion

        #region Constructor & Destructor

        protected GNSSServerConnection()
        {
            // Create folder in My Documents to save log file
            StringBuilder path = new StringBuilder(256);
            Native.SHGetSpecialFolderPath(IntPtr.Zero, path, Native.CSIDL_MY_DOCUMENTS, false);
            string serverFolderName = "GNSSServer4";
            string pathTPSFolder = Path.Combine(path.ToString(), serverFolderName);
            if (!Directory.Exists(pathTPSFolder))
                Directory.CreateDirectory(pathTPSFolder);

            // A process whose domain name is "Client.exe" logs to "Client.log" in the GNSSServer4
            // folder.
            string logFileName = Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName);
            string logFile = Path.Combine(pathTPSFolder, logFileName + ".log");

            // Replaces the global logger, so each constructed instance redirects logging for the
            // whole process to its own file.
            Logger.Instance = new FileLogger(logFile);
        }

        #endregion

        #region Protected Methods & Event Handlers

        protected abstract void OnConnectionData(byte[] streamData);
        protected abstract void OnConnectionIdle();
        protected abstract void OnConnectionTimeout();
        protected abstract void OnConnectionClosed(Connection connection);

        /// <summary>
        /// A first refused connect launches the server and starts a 10 s stopwatch. Each later
        /// refused try adds one to tryCounter and sleeps 2 s. The fifth refused try, with
        /// tryCounter at 5 and about 8 s after launch, releases the connection and returns
        /// NotListening unless the stopwatch check at the loop top ends it first.
        /// </summary>
        protected StartServerResult StartServerAndConnect()
        {
            bool running = true;
            bool started = false;
            bool executableLaunched = false;
            int socketError = 0;
            int tryCounter = 1;
            StartServerResult result = StartServerResult.None;
            Stopwatch stopwatch = null;

            _connection = new Connection();
            _connection.OnConnectionData += new Connection.ConnectionDataHandler(OnConnectionData);
            _connection.OnConnectionIdle += new Connection.ConnectionIdleHandler(OnConnectionIdle);
            _connection.OnConnectionTimeout += new Connection.ConnectionTimeoutHandler(OnConnectionTimeout);
            _connection.OnConnectionClosed += new Connection.ConnectionClosedHandler(OnConnectionClosed);

            while (running)
            {
                // The stopwatch exists only after a launch, so this time limit never applies
                // before the executable has been started.
                if (stopwatch != null && stopwatch.IsRunning && stopwatch.ElapsedMilliseconds > 10000)
                {
                    result = StartServerResult.NotListening;
                    running = false;
                    continue;
                }

                try
                {
                    result = StartServerResult.None;
                    started = _connection.Connect(IPAddress.Parse("127.0.0.1"), 504, out socketError);
                }
                catch (Exception throwable)
                {
                    result = StartServerResult.NotListening;
                    Logger.Instance.LogFatal(throwable);
                }

                if (started)
                {
                    if (null != stopwatch)
                    {
                        stopwatch.Stop();
                        stopwatch = null;
                    }

                    result = StartServerResult.Success;
                    running = false;

                    Logger.Instance.LogDebug("Sending ping to server...");
                    // The first packet after connecting is a ping that carries this assembly's
                    // version.
                    _connection.Send(PacketFrame.ToPingVersionPacket(Assembly.GetExecutingAssembly().GetName().Version));
                }
                else if ((int)SocketError.ConnectionRefused != socketError)  // There is a problem with the connection
                {
                    // Any socket error other than a refusal ends the loop at once, leaving the
                    // result at None.
                    Logger.Instance.LogDebug(string.Format("Connection: Unable to establish a connection due to error: {0}", socketError));
                    running = false;
                }
                else
                {
                    // The launch happens at most once per call, and later refusals only retry the
                    // connect.
                    if (!executableLaunched)     // Try executing the executable.
                    {
                        try
                        {
                            executableLaunched = true;
                            started = true;
                            Process process = new Process();
                            string executablePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            // The executable is looked for next to this assembly first, then under
                            // Program Files in the GNSSServer4 folder.
                            string executableFile = Path.Combine(executablePath, "GNSSServer.exe");
                            bool found = File.Exists(executableFile);
                            if (false == found)
                            {
                                StringBuilder path = new StringBuilder(256);
                                Native.SHGetSpecialFolderPath(IntPtr.Zero, path, Native.CSIDL_PROGRAM_FILES, false);
                                executablePath = path.ToString();
                                executableFile = Path.Combine(executablePath, "GNSSServer4", "GNSSServer.exe");
                                found = File.Exists(executableFile);
                            }
                            if (false == found)
                            {
                                running = false;
                                result = StartServerResult.NotInstalled;
                                // The continue returns to the loop condition, which is now false,
                                // so the method returns NotInstalled.
                                continue;
                            }

                            process.StartInfo.FileName = executableFile;
                            started = process.Start();

                            // Timing starts only after Start has been called, bounding the wait
                            // for the new server to begin listening.
                            stopwatch = new Stopwatch();
                            stopwatch.Start();
                        }
                        catch (Exception throwable)
                        {
                            Logger.Instance.LogFatal(throwable);
                            running = false;
                            continue;
                        }
                    }

                    // On a refused retry, started is false, so this ends the loop once the count
                    // reaches 5. On the launch pass it is false only if Start returned false.
                    if (!started && 5 == tryCounter)   // Check for failure
                    {
                        // Detaching and disposing here leaves the Connection property null for
                        // callers after a failed start.
                        ReleaseConnection();
                        result = StartServerResult.NotListening;
                        running = false;
                    }
                    else
                    {
                        tryCounter++;
                        // A refused connect returns at once: the launched server gets time to
                        // listen, the tries spread over the 10 s limit.
                        if (running && executableLaunched)
                            Thread.Sleep(2000);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removal works with new delegate instances because delegates compare equal by target and
        /// method. The null check makes repeated calls harmless.
        /// </summary>
        protected void ReleaseConnection()
        {
            if (null == _connection)
                return;

            _connection.OnConnectionClosed -= new Connection.ConnectionClosedHandler(OnConnectionClosed);
            _connection.OnConnectionTimeout -= new Connection.ConnectionTimeoutHandler(OnConnectionTimeout);
            _connection.OnConnectionIdle -= new Connection.ConnectionIdleHandler(OnConnectionIdle);
            _connection.OnConnectionData -= new Connection.ConnectionDataHandler(OnConnectionData);
            _connection.Dispose();
            _connection = null;
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Unlike ReleaseConnection, this disposes the connection without unhooking the event
        /// handlers. With no finalizer declared here, a false disposing argument does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && null != _connection)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        #endregion
    }
}
