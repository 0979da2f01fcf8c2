/*
 * Carries bytes both ways over one TCP connection. Connect opens the socket, wraps it in a
 * buffered stream and starts a background thread that polls the socket, reads up to 4096 bytes at
 * a time and raises MessageReceived; PushMessage writes through the same stream. The cancel flag
 * is shared by Disconnect, CancelConnect and the listener loop: setting it before the socket
 * closes lets the loop end quietly, while a close the caller did not ask for raises
 * ConnectionStateChanged with Error. Connect must run before PushMessage can send anything.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using Brimeto.Ssi.Connection;
using Brimeto.MGISSDK.Utilities;

namespace Brimeto.OBVANEX.FieldApp.Common
{
    public class TCPCommunicator : ITCPCommunicator
    {
        private TcpClient _tcpClient;

        /// <summary>
        /// The thread that is spun up to listen for incoming TCP traffic from the connected device.
        /// </summary>
        private Thread _listenerThread;

        private bool _tcpListenerThreadCanceled;

        private System.IO.BufferedStream _stream;

        public TCPCommunicator(string ipAddress, int port)
        {
            IpAddress = ipAddress;
            Port = port;

            Log.Instance.DebugFormat("TcpCommunicator {0} - {1}:{2}", GetHashCode(), ipAddress, port);
        }

        public TCPCommunicator()
        {
            Log.Instance.DebugFormat("TcpCommunicator {0}", GetHashCode());
        }

        public string IpAddress { get; set; }

        public int Port { get; set; }

        private bool _isConnected;
        public bool IsConnected
        {
            get
            {
                return _isConnected;
            }
        }

        /// <summary>
        /// Zero means not connected; Connect stores the tick count as uint and Disconnect resets it
        /// to zero.
        /// </summary>
        private uint _tickCountWhenConnected;

        /// <summary>
        /// Added to by the listener thread and reset to zero by Disconnect.
        /// </summary>
        private int _bytesReceived = 0;

        public int BytesReceived
        {
            get
            {
                return _bytesReceived;
            }
        }

        public int TimeConnected
        {
            get
            {
                if (_tickCountWhenConnected == 0)
                {
                    return 0;
                }
                // TickCount is already an int and the stored value is cast to int, so the
                // subtraction still gives the right elapsed time after TickCount wraps. Example: a
                // connection made at tick 5000, read at tick 65000, gives 60 seconds.
                return (System.Environment.TickCount - (int)_tickCountWhenConnected) / 1000;
            }
        }

        /// <summary>
        /// Fired every time the communication module receives a byte of data.
        /// </summary>
        public EventHandler<ByteReceivedArgs> ByteReceived { get; set; }

        /// <summary>
        /// Fires every time the communication module receives a message.
        /// </summary>
        public EventHandler<MessageReceivedArgs> MessageReceived { get; set; }

        public event EventHandler<ConnectionStateChangedEventArgs> ConnectionStateChanged;

        /// <summary>
        /// Set only to Error in this class, when the remote host closes the connection.
        /// </summary>
        public ConnectionState ConnectionState
        {
            get;
            private set;
        }

        /// <summary>
        /// A new TcpClient is made on every call; Connect blocks until the socket opens or fails,
        /// and a failure is logged and gives false.
        /// </summary>
        public bool Connect()
        {
            try
            {
                this._tcpClient = new TcpClient();
                Log.Instance.DebugFormat("Connect TcpCommunicator {0} - {1}:{2}", GetHashCode(), IpAddress, Port);
                this._tcpClient.Connect(IpAddress, Port);
                if (this._tcpClient.Connected)
                {
                    this._stream = new System.IO.BufferedStream(this._tcpClient.GetStream());
                    // Reads and writes on the stream give up after 15 seconds.
                    this._tcpClient.ReceiveTimeout = 15000;
                    this._tcpClient.SendTimeout = 15000;

                    this._tcpListenerThreadCanceled = true;
                    this._listenerThread = new Thread(new ThreadStart(this.ListenerThread));
                    // The flag is cleared before Start so that the new thread enters its loop.
                    this._tcpListenerThreadCanceled = false;
                    this._listenerThread.Start();
                    this._tickCountWhenConnected = (uint)Environment.TickCount;
                    this._isConnected = true;

                    return true;
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.ErrorFormat("TCP Connect Exception:{0}", ex.Message);
                /* Failure */
            }

            return false;
        }

        public bool CancelConnect()
        {
            Log.Instance.DebugFormat("TCP CancelConnect");
            this._tcpListenerThreadCanceled = true;
            return Disconnect();
        }

        public bool Disconnect()
        {
            Log.Instance.DebugFormat("TCP Disconnect");
            bool disconnected = false;

            try
            {
                // Set before Close so that the listener's failing or zero-byte read counts as
                // requested and raises no Error event.
                this._tcpListenerThreadCanceled = true;
                if (this._tcpClient != null)
                {
                    this._tcpClient.Close();
                }
                disconnected = true;
            }
            catch (System.Exception disconnectEx)
            {
                Log.Instance.ErrorFormat("TCP Disconnect socket close exception:{0}", disconnectEx.Message);
            }

            try
            {
                if (this._listenerThread != null)
                {
                    // Waits up to 3 seconds for the listener to end; the reference is dropped
                    // either way.
                    this._listenerThread.Join(3000);
                }
                this._listenerThread = null;
                disconnected = true;

            }
            catch (System.Exception joinEx)
            {
                Log.Instance.ErrorFormat(string.Format("TCP Disconnect Join thread exception:{0}", joinEx.Message));
            }

            // Reset even if a step above threw, so IsConnected, BytesReceived and TimeConnected
            // all read as disconnected.
            _isConnected = false;
            _bytesReceived = 0;
            _tickCountWhenConnected = 0;

            // True when either the close step or the join step finishes without an exception.
            return disconnected;
        }

        /// <summary>
        /// Does nothing before Connect; write errors, timeouts included, are logged and not thrown
        /// to the caller.
        /// </summary>
        public void PushMessage(byte[] message)
        {
            try
            {
                if (this._tcpClient != null)
                {
                    if (this._tcpClient.Connected)
                    {
                        this._stream.Write(message, 0, message.Length);
                        // Flush pushes the buffered bytes to the socket now instead of waiting for
                        // the buffer to fill.
                        this._stream.Flush();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.ErrorFormat("Write Stream Exception:{0}", ex.Message);
                /* Failure */
            }
        }

		private void ListenerThread()
		{
			bool firstTime = true;
			// One buffer serves every read, and the same array is handed to each MessageReceived
			// call.
			byte[] buf = new byte[4096];
			while (!this._tcpListenerThreadCanceled)
			{
				if (firstTime == true)
				{
					Log.Instance.DebugFormat("Listener Loop Start");
					firstTime = false;
				}
				try
				{
					if (this._tcpClient != null && this._tcpClient.Connected)
					{
						// Polls without waiting, so the loop spins when no data has arrived. A
						// closed connection also polls readable, and its read gives 0 bytes.
						if (this._tcpClient.Client.Poll(0, SelectMode.SelectRead))
						{
							int bytesRead = this._stream.Read(buf, 0, 4096);
						    this._stream.Flush();

							if (bytesRead > 0)
							{
								this._bytesReceived += bytesRead;
								if (this.MessageReceived != null)
								{
									// A handler's exception is logged and the loop keeps reading.
									try
									{
										//message based
										this.MessageReceived(this, new MessageReceivedArgs(buf, bytesRead));
									}
									catch (System.Exception handleEx)
									{
										Log.Instance.ErrorFormat("Message Received Exception:{0}", handleEx.Message);
										/* Failure */
									}
								}
							}
							else
							{
								//remote host closed connection
								if (!this._tcpListenerThreadCanceled)
								{
									this.ConnectionState = ConnectionState.Error;
									ConnectionStateChanged?.Invoke(this, new ConnectionStateChangedEventArgs(ConnectionState.Error));
								}
								break;
							}
						}
					}
					else
					{
						// Leaves the loop when the client is gone or no longer connected, without
						// raising any event.
						break;
					}
				}
				catch (System.Exception ex)
				{
					/* Failed to receive. Do not announce since there may not
					 * be any listeners attached. 
					 */

					if (!this._tcpListenerThreadCanceled)
					{
						Log.Instance.DebugFormat("Read stream Exception:{0}", ex.Message);
					}
					break;
				}
			}

			Log.Instance.DebugFormat("Listener Loop exit");
		}
    }
}
